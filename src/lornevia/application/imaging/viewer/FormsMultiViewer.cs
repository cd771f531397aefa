/*
 * Hosts a set of image viewers in a Windows Forms control and lays out optional side controls next
 * to each viewer. A layout engine from the core reports one rectangle per named cell through
 * CellResizer into cellmap. redraw then walks the cells in sorted key order and asks the core for
 * the viewer at each index. It carves each enabled side control out of that cell and gives the
 * viewer whatever is left. Viewers are hidden and suspended by beginUpdate before placement and
 * resumed by endUpdate afterwards, which also resets the model index fields when no viewer holds a
 * non-negative index. Port, listener and model calls pass straight through to the MultiViewerCore.
 */
namespace lornevia.application.imaging.viewer
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	using lornevia.util;
	using lornevia.data.model;
	using lornevia.core;
	using lornevia.imaging;
	using lornevia.imaging.viewer;
    
   [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/imaging/viewer/MultiViewer;")]
   public class FormsMultiViewer : System.Windows.Forms.UserControl, lornevia.application.imaging.viewer.MultiViewer
   {
      /// <summary>
      /// Field ids read from a viewer's model; VIEWER_MODEL yields the nested DataSet that
      /// hasActiveViewer and both endUpdate overloads inspect and write.
      /// </summary>
      private const int VIEWER_MODEL = 1074221314;
      private const int VIEWER_MODELINDEX = 1074221068;
      private const int VIEWER_ENABLED = 1074221316;
      
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      /// <summary>
      /// Receives this control in the constructor; the layout engine, the viewers, the ports and
      /// the model all come from it.
      /// </summary>
      private lornevia.application.imaging.viewer.MultiViewerCore core;
      private string contextName;
      [com.ms.vjsharp.cor.JavaFlags(0)]
      public java.util.HashMap viewer2controls = new java.util.HashMap();
      /// <summary>
      /// Maps each cell name to its rectangle, filled by CellResizer during generate; redraw then
      /// replaces each value with the viewer placed there. As a TreeMap it iterates in sorted
      /// cell-name order, so viewer index i goes to the i-th name in that order.
      /// </summary>
      private readonly java.util.SortedMap cellmap = new java.util.TreeMap();
      private lornevia.imaging.LayoutEngine.Resizer sorter;
      
      public FormsMultiViewer() : this(null)
      {
      }
      
      public FormsMultiViewer(string context)
      {
         this.InitializeComponent();
         // A null context, including the one passed by the parameterless constructor, falls back
         // to #ImagingContext; createViewer later hands the same name to every new viewer.
         if (context == null)
            context = "#ImagingContext";
         this.contextName = context;
         core = new lornevia.application.imaging.viewer.MultiViewerCore(context, this);
         // redraw passes sorter to the layout engine, so it has to be set before any resize
         // reaches redraw.
         sorter = new CellResizer(this);
      }
      
      [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [com.ms.vjsharp.cor.JavaFlags(4227077)]
      public virtual object MemberwiseClone()
      {
         com.ms.vjsharp.lang.ObjectImpl.clone(this);
         return base.MemberwiseClone();
      }
      
      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      [com.ms.vjsharp.cor.JavaFlags(4)]
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      
      [com.ms.vjsharp.cor.JavaFlags(4)]
      protected override void OnResize(System.EventArgs e)
      {
         base.OnResize(e);
         // Every size change reruns the full layout against the new ClientSize.
         redraw();
      }
      
      public virtual lornevia.data.model.Context context()
      {
         return core.context();
      }
      
      public virtual void redraw()
      {
         lornevia.imaging.LayoutEngine engine = core.getLayoutEngine();
         // Without a layout engine nothing is placed, and the viewers keep their current bounds
         // and visibility.
         if (engine == null)
            return ;
         // beginUpdate hides every viewer the core holds; only viewers placed into a cell below
         // are shown again, so any viewer left without a cell stays hidden.
         this.beginUpdate();
         System.Drawing.Size size = this.ClientSize;
         // Cleared so that cells from an earlier layout cannot survive; generate refills the map
         // through sorter.
         cellmap.clear();
         engine.generate(sorter, new java.awt.Rectangle(0, 0, size.Width, size.Height));
         int i = 0;
         {
            java.util.Iterator it = cellmap.entrySet().iterator();
            for (; it.hasNext(); )
            {
               java.util.Map.Entry entry = (java.util.Map.Entry) it.next();
               // The cell's position in sorted order becomes the viewer index passed to the core,
               // and the result is cast to FormsViewer.
               lornevia.imaging.viewer.FormsViewer viewer = (lornevia.imaging.viewer.FormsViewer) core.addViewer(i);
               java.awt.Rectangle rc = (java.awt.Rectangle) entry.getValue();
               java.util.ArrayList list = (java.util.ArrayList) viewer2controls.get(viewer);
               if (list != null && !list.isEmpty())
               {
                  for (int j = 0; j < list.size(); j++)
                  {
                     lornevia.application.imaging.viewer.MultiViewer.ViewerControl viewerControl = (lornevia.application.imaging.viewer.MultiViewer.ViewerControl) list.get(j);
                     if (viewerControl == null)
                        continue;
                     // Each enabled control takes its strip from whatever the earlier controls
                     // left, and setupControl hands back the same rectangle it shrank. Example: a
                     // cell 400 wide with a right control 80 wide and then a left control 50 wide
                     // leaves the viewer at x 50 with width 270.
                     rc = this.setupControl(viewerControl, rc);
                  }
               }
               viewer.Bounds = new System.Drawing.Rectangle(rc.x, rc.y, rc.width, rc.height);
               viewer.Visible = true;
               // From here on the map value holds the viewer rather than its rectangle.
               entry.setValue(viewer);
               i += 1;
            }
         }
         this.endUpdate();
      }
      
      /// <summary>
      /// Toggles only the first control in the viewer's list without a full layout. It docks that
      /// control at the viewer's right edge, uses size[0] as its width, and shifts the viewer's own
      /// width by the same amount.
      /// </summary>
      public virtual void redraw(lornevia.imaging.viewer.Viewer viewer)
      {
         java.util.ArrayList list = (java.util.ArrayList) viewer2controls.get(viewer);
         if (list == null || list.isEmpty())
            return ;
         System.Drawing.Rectangle bounds = ((lornevia.imaging.viewer.FormsViewer) viewer).Bounds;
         lornevia.application.imaging.viewer.MultiViewer.ViewerControl vc = (lornevia.application.imaging.viewer.MultiViewer.ViewerControl) list.get(0);
         if (vc == null)
            return ;
         System.Windows.Forms.UserControl c = (System.Windows.Forms.UserControl) vc.control;
         if (c.Enabled == vc.enabled()) // don't have to dynamically resize it, since it's either on or off
            return ;
         int side = vc.size[0];
         this.beginUpdate(viewer);
         c.SuspendLayout();
         if (vc.enabled())
         {
            c.Bounds = new System.Drawing.Rectangle(bounds.Right - side, bounds.Top, side, bounds.Height);
         }
         else
         {
            c.Bounds = new System.Drawing.Rectangle(bounds.Right - side, bounds.Top, 0, 0);
         }
         c.Visible = vc.enabled();
         // Enabled now matches the flag, so a repeated call with no change returns early at the
         // check above instead of shrinking the viewer again.
         c.Enabled = vc.enabled();
         c.ResumeLayout();
         if (vc.enabled())
         {
            // Example: a viewer 400 wide with side 80 gets the control at Right-80 and is left 320
            // wide; disabling later restores it to 400.
            bounds.Width = bounds.Width - side;
         }
         else
         {
            bounds.Width = bounds.Width + side;
         }
         ((lornevia.imaging.viewer.FormsViewer) viewer).Bounds = bounds;
         this.endUpdate(viewer);
      }
      
      /// <summary>
      /// Carves the control's strip out of rc according to position and returns rc itself, mutated.
      /// Right and bottom only shrink rc; left and top also move its origin past the strip.
      /// Example: rc (0,0,400,300) with a left control 80 wide puts the control at (0,0,80,300) and
      /// leaves rc at (80,0,320,300).
      /// </summary>
      private java.awt.Rectangle setupControl(lornevia.application.imaging.viewer.MultiViewer.ViewerControl viewerControl, java.awt.Rectangle rc)
      {
         System.Windows.Forms.UserControl c = (System.Windows.Forms.UserControl) viewerControl.control;
         c.SuspendLayout();
         if (viewerControl.enabled())
         {
            int width = viewerControl.size[0];
            int height = viewerControl.size[1];
            if (com.ms.vjsharp.lang.StringImpl.equals(viewerControl.position, "right"))
            {
               rc.width = rc.width - width;
               c.Bounds = new System.Drawing.Rectangle(rc.x + rc.width, rc.y, width, rc.height);
            }
            else if (com.ms.vjsharp.lang.StringImpl.equals(viewerControl.position, "left"))
            {
               rc.width = rc.width - width;
               c.Bounds = new System.Drawing.Rectangle(rc.x, rc.y, width, rc.height);
               rc.x = rc.x + width;
            }
            else if (com.ms.vjsharp.lang.StringImpl.equals(viewerControl.position, "top"))
            {
               rc.height = rc.height - height;
               c.Bounds = new System.Drawing.Rectangle(rc.x, rc.y, rc.width, height);
               rc.y = rc.y + height;
            }
            else if (com.ms.vjsharp.lang.StringImpl.equals(viewerControl.position, "bottom"))
            {
               rc.height = rc.height - height;
               c.Bounds = new System.Drawing.Rectangle(rc.x, rc.y + rc.height, rc.width, height);
            }
            else
            {
               // An unrecognized position throws while redraw is between beginUpdate and
               // endUpdate, so endUpdate does not run for that pass.
               throw new java.lang.IllegalArgumentException("Unsupported control position: " + viewerControl.position);
            }
         }
         else
         {
            // A disabled control collapses to zero size and leaves rc untouched, so the viewer
            // keeps the whole strip.
            c.Bounds = new System.Drawing.Rectangle(0, 0, 0, 0);
         }
         c.Visible = viewerControl.enabled();
         c.Enabled = viewerControl.enabled();
         c.ResumeLayout();
         java.awt.Rectangle rcReturn = rc;
         return rcReturn;
      }
      
      /// <summary>
      /// Appends the control to the viewer's list, creating the list on first use, and parents the
      /// control here. Nothing is laid out until the next redraw, and a ViewerControl starts
      /// disabled. Adding the same control twice puts it in the list twice.
      /// </summary>
      public virtual void addControlToViewer(lornevia.imaging.viewer.Viewer viewer, lornevia.application.imaging.viewer.MultiViewer.ViewerControl viewerControl)
      {
         if (viewer2controls.containsKey(viewer))
         {
            java.util.ArrayList list = (java.util.ArrayList) viewer2controls.get(viewer);
            list.add(viewerControl);
         }
         else
         {
            java.util.ArrayList list = new java.util.ArrayList();
            viewer2controls.put(viewer, list);
            list.add(viewerControl);
         }
         this.Controls.Add((System.Windows.Forms.UserControl) viewerControl.control);
      }
      
      /// <summary>
      /// Both toggles run a full redraw, even when the flag already had the requested value.
      /// </summary>
      public virtual void disableViewerControl(lornevia.imaging.viewer.Viewer viewer, lornevia.application.imaging.viewer.MultiViewer.ViewerControl viewerControl)
      {
         if (viewerControl.enabled())
         {
            viewerControl.disable();
         }
         this.redraw();
      }
      
      public virtual void enableViewerControl(lornevia.imaging.viewer.Viewer viewer, lornevia.application.imaging.viewer.MultiViewer.ViewerControl viewerControl)
      {
         if (!viewerControl.enabled())
         {
            viewerControl.enable();
         }
         this.redraw();
      }
      
      /// <summary>
      /// ArrayList.remove drops only the first matching entry; the control leaves Controls even
      /// when the viewer had no list.
      /// </summary>
      public virtual void removeControlFromViewer(lornevia.imaging.viewer.Viewer viewer, lornevia.application.imaging.viewer.MultiViewer.ViewerControl viewerControl)
      {
         if (viewer2controls.containsKey(viewer))
         {
            java.util.ArrayList list = (java.util.ArrayList) viewer2controls.get(viewer);
            list.remove(viewerControl);
            if (list.isEmpty())
            {
               // The list entry is dropped once empty; the full relayout below then gives the
               // viewer its whole cell again.
               viewer2controls.remove(viewer);
            }
         }
         this.Controls.Remove((System.Windows.Forms.UserControl) viewerControl.control);
         this.redraw();
      }
      
      public virtual lornevia.imaging.viewer.Viewer getViewer(int index)
      {
         return core.getViewer(index);
      }
      
      /// <summary>
      /// Each new viewer shares this control's context name and is parented here but not
      /// positioned; redraw sets its bounds later.
      /// </summary>
      public virtual lornevia.imaging.viewer.Viewer createViewer(int index)
      {
         lornevia.imaging.viewer.FormsViewer viewer = new lornevia.imaging.viewer.FormsViewer(contextName);
			this.Controls.Add(viewer);
         return viewer;
      }
      
      /// <summary>
      /// Only unparents the viewer; Controls.Remove does not dispose it.
      /// </summary>
      public virtual void deleteViewer(lornevia.imaging.viewer.Viewer viewer)
      {
         this.Controls.Remove((System.Windows.Forms.Control) viewer);
      }
      
      /// <summary>
      /// Hides every viewer and suspends its layout; redraw and endUpdate(viewer) make viewers
      /// visible again.
      /// </summary>
      public virtual void beginUpdate()
      {
         lornevia.imaging.viewer.Viewer[] viewers = core.getViewers();
         for (int i = viewers.Length - 1; i >= 0; i--)
         {
            lornevia.imaging.viewer.FormsViewer fv = (lornevia.imaging.viewer.FormsViewer) viewers[i];
            fv.Visible = false;
            fv.SuspendLayout();
         }
      }
      
      /// <summary>
      /// Resumes each viewer's layout. If no viewer's nested model holds an index of 0 or more, it
      /// sets both index fields of the first viewer's nested model to 0 inside that model's own
      /// begin/end update. Because viewers[0] is read, at least one viewer must exist when that
      /// check fails.
      /// </summary>
      public virtual void endUpdate()
      {
         lornevia.imaging.viewer.Viewer[] viewers = core.getViewers();
         for (int i = viewers.Length - 1; i >= 0; i--)
         {
            lornevia.imaging.viewer.FormsViewer fv = (lornevia.imaging.viewer.FormsViewer) viewers[i];
            fv.ResumeLayout();
         }
         if (!this.hasActiveViewer(viewers))
         {
            lornevia.data.model.DataSet viewerModel = (lornevia.data.model.DataSet) viewers[0].getModel().getAt(VIEWER_MODEL, 0, null);
            if (viewerModel != null)
            {
               viewerModel.beginUpdate();
               viewerModel.setAt(MultiViewer.Model.index, 0, 0);
               viewerModel.setAt(VIEWER_MODELINDEX, 0, 0);
               viewerModel.endUpdate();
            }
         }
      }
      
      public virtual void beginUpdate(lornevia.imaging.viewer.Viewer viewer)
      {
         ((lornevia.imaging.viewer.FormsViewer) viewer).SuspendLayout();
      }
      
      /// <summary>
      /// Unlike endUpdate(), this also sets VIEWER_ENABLED to "Y". It checks every viewer but
      /// writes only to the given viewer's model.
      /// </summary>
      public virtual void endUpdate(lornevia.imaging.viewer.Viewer viewer)
      {
         ((lornevia.imaging.viewer.FormsViewer) viewer).ResumeLayout();
         ((lornevia.imaging.viewer.FormsViewer) viewer).Visible = true;
         if (!this.hasActiveViewer(core.getViewers()))
         {
            lornevia.data.model.DataSet viewerModel = (lornevia.data.model.DataSet) viewer.getModel().getAt(VIEWER_MODEL, 0, null);
            if (viewerModel != null)
            {
               viewerModel.beginUpdate();
               viewerModel.setAt(MultiViewer.Model.index, 0, 0);
               viewerModel.setAt(VIEWER_MODELINDEX, 0, 0);
               viewerModel.setAt(VIEWER_ENABLED, 0, "Y");
               viewerModel.endUpdate();
            }
         }
      }
      
      /// <summary>
      /// Returns true as soon as any viewer's nested model has VIEWER_MODELINDEX at 0 or more; a
      /// missing value reads as -1, and an empty array gives false.
      /// </summary>
      private bool hasActiveViewer(lornevia.imaging.viewer.Viewer[] viewers)
      {
         for (int i = viewers.Length - 1; i >= 0; i--)
         {
            DataSet viewerModel = (DataSet) viewers[i].getModel().getAt(VIEWER_MODEL, 0, null);
            if (viewerModel.getIntAt(VIEWER_MODELINDEX, 0, -1) < 0)
               continue;
            return true;
         }
         return false;
      }
      
      /// <summary>
      /// Ports, listeners, clearing and the model are all held by the core; these members only
      /// forward to it.
      /// </summary>
      public virtual java.util.Iterator ports()
      {
         return core.ports();
      }
      
      public virtual lornevia.core.Port port(string name)
      {
         return core.port(name);
      }
      
      public virtual void addPort(Port.Definition defn)
      {
         core.addPort(defn);
      }
      
      public virtual bool containsPort(string role)
      {
         return core.containsPort(role);
      }
      
      public virtual void clear()
      {
         core.clear();
      }
      
      public virtual void addListener(Portal.Listener listener)
      {
         core.addListener(listener);
      }
      
      public virtual void removeListener(Portal.Listener listener)
      {
         core.removeListener(listener);
      }
      
      public virtual lornevia.data.model.DataSet getModel()
      {
         return core.getModel();
      }
      
      public virtual void setModel(lornevia.data.model.DataSet model)
      {
         core.setModel(model);
      }
      
      #region Component Designer generated code
      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
      }
		
      #endregion
      /// <summary>
      /// Callback handed to the layout engine: each resize records the cell's rectangle in the
      /// owner's cellmap, and a cell reported twice keeps only its last rectangle.
      /// </summary>
      [com.ms.vjsharp.cor.InnerAttribute()]
      [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/LayoutEngine+Resizer;")]
      [com.ms.vjsharp.cor.JavaFlags(32)]
      public class CellResizer : lornevia.imaging.LayoutEngine.Resizer
      {
         [com.ms.vjsharp.cor.JavaFlags(32770)]
         [EditorBrowsable(EditorBrowsableState.@Never)]
         private lornevia.application.imaging.viewer.FormsMultiViewer owner;
         
         public virtual void resize(lornevia.imaging.LayoutEngine engine, string cell, java.awt.Rectangle rc)
         {
            this.owner.cellmap.put(cell, rc);
         }
         
         public CellResizer(FormsMultiViewer owner)
         {
            // A null owner fails here instead of on the first resize.
            if (owner == null)
               throw new System.NullReferenceException();
            this.owner = owner;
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
      

   }

   
   
}
