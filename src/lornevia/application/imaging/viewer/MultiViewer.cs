/*
 * Defines what a multi-viewer container provides on top of Actor and Portal: it gives its context,
 * redraws its layout, and creates or deletes viewers by index. Nested types hold the port name
 * strings and the model field ids with a shared template data set. They also hold ViewerControl,
 * which pairs a side control with its docking position, its size and an enabled flag that the
 * Forms container reads during layout.
 */
namespace lornevia.application.imaging.viewer
{
	using lornevia.core;
	
	using lornevia.data.model;
	using lornevia.imaging.viewer;

	[com.ms.vjsharp.cor.JavaInterface()]
	[com.ms.vjsharp.cor.JavaInterfaces( "2;lornevia/core/Actor;lornevia/core/Portal;")]
	public interface MultiViewer : lornevia.core.Actor, lornevia.core.Portal
   {
      public const string NESTED_VIEWER_MODEL = "#NestedViewerModel";
      public const string MULTIVIEWER = "#MultiViewerContainer";
		lornevia.data.model.Context context();
		void redraw();
		lornevia.imaging.viewer.Viewer createViewer(int index);
      void deleteViewer(lornevia.imaging.viewer.Viewer viewer);
      /// <summary>
      /// Holds only constant port name strings; instances carry no state.
      /// </summary>
      [com.ms.vjsharp.cor.JavaFlags(41)]
      public class Ports
      {
         public const string VIEWERLIST = "#ViewerList";
         public const string DATA = "#DataPort";
         public const string INTERACTOR = "#InteractorPort";
         public const string INTERACTORMANAGER = "#InteractorManagerPort";
         public const string INTERACTORARBITRATOR = "#InteractorArbitratorPort";
         public const string CURSORPROVIDER = "#CursorProviderPort";
         public const string ACTIVATOR = "#ActivatorPort";
         
         public Ports()
         {
         }
         
         [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         [com.ms.vjsharp.cor.JavaFlags(4227077)]
         public virtual object MemberwiseClone()
         {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }
         
         [com.ms.vjsharp.cor.JavaFlags(4227073)]
         public override string ToString()
         {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
         }
         

      }

      
      /// <summary>
      /// Model field ids plus the template data set; index is the field the Forms container writes
      /// as 0 into a viewer's nested model when no viewer is active.
      /// </summary>
      [com.ms.vjsharp.cor.JavaFlags(57)]
      public sealed class Model
      {
         public const int layout = 1074221313;
         public const int index = 1074221057;
         [com.ms.vjsharp.cor.JavaFlags(26)]
         private static java.lang.Class klass()
         {
            lornevia.imaging.viewer.Viewer.Infoset.init();
            return java.lang.Class.FromType(typeof(lornevia.application.imaging.viewer.MultiViewer.Model));
         }
         
         [com.ms.vjsharp.cor.JavaFlags(25)]
         public static lornevia.data.model.DataSet template()
         {
            // Callers get a copy, so changing the returned template never alters the shared
            // prototype in templateDataSet.
            return (lornevia.data.model.DataSet) templateDataSet.copy();
         }
         
         /// <summary>
         /// Shared prototype data set that template() copies, read like the viewer's template.
         /// </summary>
         private static readonly DataSet templateDataSet = lornevia.util.LocaleResourceManager.getTemplate(klass(), "MultiViewer.model", "MultiViewer.graft", "multiviewer.xml");
         
         public Model()
         {
         }
         
         [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         [com.ms.vjsharp.cor.JavaFlags(4227077)]
         public object MemberwiseClone()
         {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }
         
         [com.ms.vjsharp.cor.JavaFlags(4227073)]
         public override string ToString()
         {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
         }
      }

      
      /// <summary>
      /// Describes one side control. position is one of the Position strings, size[0] is the width
      /// used for left and right, and size[1] is the height used for top and bottom. control must
      /// be a Forms UserControl for the container's casts to succeed.
      /// </summary>
      [com.ms.vjsharp.cor.JavaFlags(41)]
      public class ViewerControl
      {
         [com.ms.vjsharp.cor.JavaFlags(4)]
         public string position;
         [com.ms.vjsharp.cor.JavaFlags(4)]
         public object control;
         [com.ms.vjsharp.cor.JavaFlags(4)]
         public int[] size = new int[2];
         /// <summary>
         /// Starts false, so a control stays hidden and zero-sized in redraw until enable() is
         /// called.
         /// </summary>
         private bool isEnabled = false;
         
         /// <summary>
         /// Stores the given size array itself in place of the default two-element array, so later
         /// changes to the caller's array show up at the next redraw. setupControl reads both
         /// entries of an enabled control, so the array needs at least two entries.
         /// </summary>
         public ViewerControl(object control, string position, int[] size)
         {
            this.control = control;
            this.position = position;
            this.size = size;
         }
         
         public virtual void enable()
         {
            this.isEnabled = true;
         }
         
         public virtual void disable()
         {
            this.isEnabled = false;
         }
         
         public virtual bool enabled()
         {
            return this.isEnabled;
         }
         
         [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
         [com.ms.vjsharp.cor.JavaFlags(4227077)]
         public virtual object MemberwiseClone()
         {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }
         
         [com.ms.vjsharp.cor.JavaFlags(4227073)]
         public override string ToString()
         {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
         }
         
         /// <summary>
         /// These are the only position strings setupControl accepts; any other value makes it
         /// throw IllegalArgumentException.
         /// </summary>
         [com.ms.vjsharp.cor.JavaFlags(57)]
         public sealed class Position
         {
            public const string LEFT = "left";
            public const string RIGHT = "right";
            public const string TOP = "top";
            public const string BOTTOM = "bottom";
            public Position()
            {
            }
            
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public object MemberwiseClone()
            {
               com.ms.vjsharp.lang.ObjectImpl.clone(this);
               return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
               return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
            

         }

         
      }

      
   }

	
	
}
