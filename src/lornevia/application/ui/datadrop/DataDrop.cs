/*
 * Declares the DataDrop portal's port names and model schema, and a Windows Forms subclass of
 * DataDropCore that accepts dragged DataSource objects on viewers. Model attribute tags are looked
 * up by name in the infoset registered under the "datadrop" prefix. DataDropCLR hooks drag-enter
 * and drop handlers onto each FormsViewer as it is added and unhooks them on removal. A drop
 * passes the dragged source to updateOutputThumbnailPin.
 */
namespace lornevia.application.ui.datadrop
{
	using System;

	using System.Windows.Forms;
	using lornevia.data;
	using lornevia.util;
	using lornevia.core;
	using lornevia.data.model;
	using com.ms.vjsharp.cor;
	using lornevia.imaging.viewer;
    using lornevia.application.core;
	using lornevia.application.core.utilities;
	using lornevia.application.data;
	using com.ms.vjsharp.lang;
	using java.lang;
	using System = global::System;

	[JavaInterface]
	public interface DataDrop : Portal {
		
		[JavaFlags(57)]
		public sealed class Ports {
			public const string MODEL = "#ModelPort";
			public const string THUMBNAILBAR = "#ThumbnailBarPort";
			public const string VIEWER = "#ViewerPort";
			public Ports() {
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
		}
		
		[JavaFlags(57)]
		public sealed class Model {
			private const int name = 1074221056;
			/// <summary>
			/// Resolved once during static initialisation through Infoset.tag, so the "datadrop"
			/// infoset must define this attribute name.
			/// </summary>
			public static readonly int viewer = Infoset.tag("viewer");
			private static DataSet kd;
			/// <summary>
			/// A copy of the model template that connected models are completed from; its defaults
			/// are those of the infoset's empty data set.
			/// </summary>
			[JavaFlags(25)]
			public static DataSet template() {
				// The infospace's null data set is wrapped once and cached in kd; each call then
				// builds a new DataSet from the cache.
				if (kd == null)
					kd = new DataSet(ContextBroker.infospace().nullDataSet);
				return new DataSet(kd);
			}
			
			public Model() {
			}
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
			
			[JavaFlags(57)]
			public sealed class Viewer {
				public static readonly string Name = Infoset.prefix + ":Viewer";
				public static readonly int viewerPin = Infoset.tag("viewerPin");
				public static readonly int outputPin = Infoset.tag("outputPin");
				public static readonly int dataPin = Infoset.tag("dataPin");
				public Viewer() {
				}
				[JavaFlags(4227077)]
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public object MemberwiseClone() {
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				
				[JavaFlags(4227073)]
				public override string ToString() {
					return ObjectImpl.jloToString(this);
				}
			}
			
			[JavaFlags(57)]
			public sealed class Infoset {
				public const string prefix = "datadrop";
				/// <summary>
				/// Looked up once by prefix when the class is initialised, and shared by every tag
				/// lookup.
				/// </summary>
				public static readonly lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix);
				[JavaFlags(8)]
				public static Class klass() {
					return Class.FromType(typeof(lornevia.application.ui.datadrop.DataDrop.Model.Infoset));
				}
				
				[JavaFlags(8)]
				public static void init() {
				}
				
				[JavaFlags(10)]
				public static int tag(string name) {
					// Maps an attribute name to its numeric tag through the infoset's attribute
					// definition.
					return instance.getAttributeDefinition(name).getTag();
				}
				
				public Infoset() {
				}
				[JavaFlags(4227077)]
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public object MemberwiseClone() {
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				
				[JavaFlags(4227073)]
				public override string ToString() {
					return ObjectImpl.jloToString(this);
				}
			}
		}
	}

	public class DataDropCLR : DataDropCore
	{
		/// <summary>
		/// A one-element array that serves both as the lazily filled holder and as the lock object
		/// for getLrmInstance.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		public DataDropCLR()
		{
		}

		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked initialisation: the check is repeated under the lock, so concurrent
			// first callers bind the resource manager only once.
			if (lrm[0] == null)
			{
				lock (lrm)
				{
                    if (lrm[0] == null)
					    lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
			return lrm[0];
		}

		[JavaFlags(4)]
		public override void addViewer(Viewer viewer)
		{
			// The base class registers the viewer first; drag/drop hookup is an extra step only
			// for FormsViewer.
			base.addViewer(viewer);
			if (viewer is FormsViewer) {
				FormsViewer fv = ((FormsViewer)(viewer));
				try {
                    fv.AllowDrop = true;
                    fv.DragEnter += new DragEventHandler(viewerDragEnter);
                    fv.DragDrop += new DragEventHandler(viewerDragDrop);
				}
				catch (System.Exception t) {
					System.Exception ex = t;
					Log.getLogger(this).warning(
							new StringBuffer().append("Could not register for drag/drop (").append(ex).append(").").ToString());
				}
			}
		}

		[JavaFlags(4)]
		public override void removeViewer(Viewer viewer)
		{
			base.removeViewer(viewer);
			if (viewer is FormsViewer) {
				FormsViewer fv = ((FormsViewer)(viewer));
                // Removal with new delegate instances works because .NET delegates compare equal
                // when they share the same target and method.
                fv.DragEnter -= new DragEventHandler(viewerDragEnter);
                fv.DragDrop -= new DragEventHandler(viewerDragDrop);
			}
		}

		public virtual void viewerDragEnter(object sender, DragEventArgs e)
		{
			// The effect is set to Copy only for a DataSource under the "DataSource" format that
			// validData accepts for this viewer; in all other cases the effect is left unchanged,
			// so the drop is not offered.
			if (e.Data.GetDataPresent("DataSource")) {
				IDataObject odd = e.Data;
				object obj = odd.GetData("DataSource");
				if (obj is DataSource) {
					DataSource ds = ((DataSource)(obj));
					if ((sender is FormsViewer)) {
						FormsViewer fv = ((FormsViewer)(sender));
						if (validData(fv, ds)) {
							e.Effect = DragDropEffects.Copy;
						}
					}
				}
			}
		}

        //
        //	Transfer the data from the drag source into the model 
        //	via the associated output port
        //

		public virtual void viewerDragDrop(object sender, DragEventArgs e)
		{
			IDataObject odd = e.Data;
			// Anything other than a DataSource shows the localised "InvalidData" message; a
			// DataSource dropped from a sender that is not a FormsViewer is ignored without a
			// message.
			object obj = odd.GetData("DataSource");
			if (obj is DataSource) {
				DataSource ds = ((DataSource)(obj));
				if ((sender is FormsViewer)) {
					FormsViewer fv = ((FormsViewer)(sender));
					updateOutputThumbnailPin(fv, ds);
				}
			}
			else {
				MessageBox.Show(getLrmInstance().getStringResource(ObjectImpl.getClass(this), "lornevia.application.ui.datadrop.DataDropResource",
						"InvalidData"));
			}
		}
	}
}
