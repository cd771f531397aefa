using java.awt;
using java.util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.application.imaging.utilities;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.application.mirror.imaging.utilities
{
	/// <summary>
	/// Context menu for deleting a lesion or all lesions of the same kind.
	/// </summary>
	public class LesionContextMenu:UserControl
	{
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem deleteMenuItem;
		private System.ComponentModel.Container components = null;
		private LesionContextMenuCore core;
		private DataSet graphic;
		private DataSet graphicAnnotation;
		private System.Windows.Forms.MenuItem deleteAllMenuItem;
		private KernelInteractor interactor;
		private LocaleResourceManager lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
		private string deleteAllMenuLabel;

		public LesionContextMenu(KernelInteractor interactor)
		{
			deleteAllMenuLabel = lrm.getStringResource(Assembly.GetExecutingAssembly(), 
				"lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", 
				"DeleteAllText");
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Built through the virtual factory so that subclasses can supply their own core; this
			// runs before the interactor is assigned.
			core = initializeLesionContextMenuCore();
			this.interactor = interactor;
		}

		/// <summary>
		/// Return a new LesionContextMenuCore for this LesionContextMenu.  You may override
		/// this method to return a customized subclass of LesionContextMenuCore.
		/// </summary>
		public virtual LesionContextMenuCore initializeLesionContextMenuCore()
		{
			return new LesionContextMenuCore();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(LesionContextMenu));
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.deleteMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteAllMenuItem = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.deleteMenuItem,
				this.deleteAllMenuItem
			});
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Index = 0;
			resources.ApplyResources(this.deleteMenuItem, "deleteMenuItem");
			this.deleteMenuItem.Click += new System.EventHandler(deleteMenuItem_Click);
			// 
			// deleteAllMenuItem
			// 
			this.deleteAllMenuItem.Index = 1;
			resources.ApplyResources(this.deleteAllMenuItem, "deleteAllMenuItem");
			this.deleteAllMenuItem.Click += new System.EventHandler(deleteAllTargetMenuItem_Click);
			// 
			// LesionContextMenu
			// 
			this.Name = "LesionContextMenu";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

		public virtual void show(java.awt.Point point, DataSet graphicAnnotation, DataSet graphic)
		{
			this.graphicAnnotation = graphicAnnotation;
			this.graphic = graphic;

			string target;

			// The null second argument is passed to every kind check here; the order decides the
			// label when an annotation matches more than one kind.
			if (ContourUtils.isLesion(graphicAnnotation, null))
			{
				target = lrm.getStringResource(Assembly.GetExecutingAssembly(), 
					"lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", 
					"RecistMsg");
			}
			else if (ContourUtils.isNonTarget(graphicAnnotation, null))
			{
				target = lrm.getStringResource(Assembly.GetExecutingAssembly(), 
					"lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", 
					"UpperNontargetlesionMsg");
			}
			else if (ContourUtils.isCrosshair(graphicAnnotation, null))
			{
				target = lrm.getStringResource(Assembly.GetExecutingAssembly(), 
					"lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", 
					"UpperCrosshairsMsg");
			}
			else
			{
				// Any annotation that is not a target, non-target or crosshair is rejected before
				// the menu opens, so the click handlers only ever see one of those three kinds.
				string errMsg = lrm.getStringResource(Assembly.GetExecutingAssembly(), 
					"lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", 
					"InvalidLesionMsg");
				// The type read falls back to -1 when the annotation has no type, so the message
				// still gets a number to format.
				errMsg = String.Format(errMsg, 
					new System.Object[] {graphicAnnotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, -1).ToString()});
				throw new java.lang.IllegalStateException(errMsg);
			}

			// The label is rebuilt on every show, because one menu instance serves all three
			// lesion kinds.
			deleteAllMenuItem.Text = deleteAllMenuLabel + target;
			// The menu is shown over the viewer, not over this control, so the point must already
			// be in viewer coordinates.
			contextMenu.Show((Control)interactor.getViewer(), new System.Drawing.Point(point.x, point.y));
		}
		
		public virtual void setLesionManager(LesionManager lesionManager) 
		{
			this.core.setLesionManager(lesionManager);
		}

		private void deleteMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			core.deleteLesion(interactor.getModel(), interactor.getViewer(), interactor.presentation(), 
				interactor.image(), graphicAnnotation, graphic);
		}

		private void deleteAllTargetMenuItem_Click(object sender, System.EventArgs e)
		{
			// An annotation without this tag gives an empty study UID, which is passed on as it
			// is.
			string graphicAnnotationStudyUID = graphicAnnotation.getStringAt(
				7340034, 0, "");
			string userInfo = LayerUtils.getUserInfo(graphicAnnotationStudyUID);
			// The default of 5 is used only when the annotation has no type attribute; show has
			// already rejected unknown types.
			int lesionType = graphicAnnotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 
				5);
			core.deleteAllLesions(interactor.getModel(), interactor.getViewer(), lesionType, 
				userInfo);
		}
	}

	/// <summary>
	/// Holds the lesion manager and the imaging context used by the delete actions;
	/// setLesionManager must be called before a delete runs.
	/// </summary>
	public class LesionContextMenuCore 
	{
		lornevia.application.core.interfaces.Logger logger;

		LesionManager lesionManager;
		
		private readonly ContextAspectFactory contextAspect;
		
		public LesionContextMenuCore() 
		{
			contextAspect =(ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
			logger = Log.getLogger(this);
		}
			
		public virtual void setLesionManager(LesionManager lesionManager)
		{
			this.lesionManager = lesionManager;
		}

		/// <summary>
		/// Unselects the graphic in the interactor's model, removes the graphic with its labels from
		/// the presentation and then tells the lesion manager the lesion is gone (a table that
		/// rebuilds itself on the removal, Telleren's, reads the presentations again), naming it by
		/// the annotation as it was: with its last graphic the manager takes the annotation's layer.
		/// </summary>
		public virtual void deleteLesion(DataSet model, Viewer viewer, DataNode presentation, DataNode image, DataSet graphicAnnotation, DataSet graphic)
		{
			GraphicUtils.unselectOverlayFromModel(model);
			DataView dataView = lesionManager.getDataView(viewer, image);
			DataSet annotation = (DataSet)graphicAnnotation.copy();
			lesionManager.deleteGraphic(dataView, presentation, graphicAnnotation, graphic);
			lesionManager.removeLesion(dataView, annotation, graphic);
		}

		/// <summary>
		/// Removes every lesion of the given graphic annotation type (5 target, 7 crosshair, 9
		/// non-target) that the user drew in the viewer's data, and tells the lesion manager.
		/// </summary>
		public virtual void deleteAllLesions(DataSet model, Viewer viewer, int lesionType, string userInfo)
		{
			GraphicUtils.unselectOverlayFromModel(model);
			DataView dataView = lesionManager.getDataView(viewer);
			lesionManager.deleteAllGraphic(dataView, userInfo, lesionType);
			int measurementType = lesionType == 5 ? LesionManager.MeasurementType.recist : lesionType == 7 ? LesionManager.MeasurementType.crosshair : lesionType == 9 ? LesionManager.MeasurementType.nontarget : LesionManager.MeasurementType.none;
			lesionManager.removeAllLesions(dataView, userInfo, measurementType);
		}
	}
}
