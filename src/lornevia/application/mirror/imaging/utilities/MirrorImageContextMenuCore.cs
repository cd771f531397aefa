/*
 * Extends the image context menu core with a delete-all-overlays action. It works for the active
 * layer user of an injected LayerManager, asks for confirmation, clears that user's graphics from
 * the interactor's presentation and, when a LesionManager is set, refreshes overlays and lesions.
 * Both managers arrive through setters; without a LayerManager, deleting does nothing and the
 * current layer counts as not editable.
 */
using System;
using lornevia.application.imaging.utilities;
using lornevia.application.ui.utilities;


namespace lornevia.application.mirror.imaging.utilities {
	/// <summary>
	/// Mirror version of {@link lornevia.application.imaging.utilities.ImageContextMenuCore}.
	/// </summary>
	public class MirrorImageContextMenuCore : lornevia.application.imaging.utilities.ImageContextMenuCore {
		/// <summary>
		/// Attribute tags that hasLesions uses to read a presentation's layer data sets, each
		/// layer's id and its primitives.
		/// </summary>
		private const int PRESENTATION_LAYER = 7340033;
		private const int LAYER_LAYERID = 7340034;
		private const int LAYER_PRIMITIVE = 7340041;

		/// <summary>
		/// Used to clear lesions too.
		/// </summary>
		private LesionManager lesionManager;
		private LayerManager layerManager;
		
		public MirrorImageContextMenuCore(lornevia.application.imaging.utilities.ImageContextMenuUI ui) : base(ui) {
			lesionManager = null;
		}
		
		public virtual void deleteOverlays(lornevia.imaging.viewer.KernelInteractor interactor) {
			// Returns quietly when there is no layer manager, no active user name, or the user
			// declines the confirmation. The active layer id is read before the confirmation
			// because the overlay update needs it.
			if (layerManager == null)
				return;
			System.String presentationId = layerManager.getActiveLayerId();
			System.String userName = layerManager.getActiveUserName();
			if (userName == null || userName.Equals(""))
				return ;
			
			lornevia.util.LocaleResourceManager localizer = ((lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager"));
			System.String text = localizer.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ConfirmDeleteAllGraphicsText");
			if (!UiUtils.displayConfirmation(text))
				return ;
			
			lornevia.data.model.DataNode presentation = interactor.presentation();
			if (presentation != null) {
				// find the Viewer
				lornevia.imaging.viewer.Viewer viewer = interactor.getViewer();
				
				// clear graphics
				clearGraphics(presentation, userName);
				
				// check lesions model
				if (lesionManager != null) {
                    // clear lesion graphics
                    lornevia.data.DataView view = ImageUtils.getFirstDataView(viewer);
                    lornevia.data.model.DataNode image = interactor.image();
                    // Overlays are updated for the interactor's image before the lesion manager
                    // rereads the viewer's first data view.
                    OverlayData.updateExistingOverlays((lornevia.core.ContextAspectFactory) viewer.context(), image, presentation, presentationId);
                    lesionManager.updateLesions(view);
                }
			}
			return ;
		}
		
		/// <summary>
		/// An overridable hook; by default it clears the graphics that belong to userName in the
		/// presentation.
		/// </summary>
		public virtual void clearGraphics(lornevia.data.model.DataNode presentation, System.String userName) {
			ImageUtils.clearGraphics(presentation, userName);
		}
		
		public virtual java.util.List getPresentations(lornevia.imaging.viewer.KernelInteractor interactor) {
			// build a list of presentations
			java.util.List presentations = new java.util.ArrayList();
			// Always returns a single-element list holding the interactor's presentation, even
			// when that presentation is null.
			presentations.add(interactor.presentation());
			return presentations;
		}
		
		public virtual void  setLesionManager(LesionManager lesionManager) {
			this.lesionManager = lesionManager;
		}
		
		public virtual void  setLayerManager(LayerManager layerManager) {
			this.layerManager = layerManager;
		}
		
		public virtual bool canEditCurrentLayer() {
			if (layerManager != null) {
				// Asks whether the active layer name is editable for the active user name; without
				// a layer manager the answer is false.
				return layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName());
			}
			return false;
		}
		
		private bool hasLesions(lornevia.data.model.DataNode presentation, System.String layerId) {
			// check number of data sets in the presentation
			for (int n = 0; n < presentation.sizeOf(PRESENTATION_LAYER, 0); n++) {
				lornevia.data.model.DataSet layerSet = presentation.getDataSetAt(PRESENTATION_LAYER, n);
				System.String active = layerSet.getStringAt(LAYER_LAYERID, 0, "");
				if (active.Equals(layerId) && layerSet.sizeOf(LAYER_PRIMITIVE, 0) > 0) {
					// check if contains a lesion
					if (ContourUtils.isLesion(layerSet, null) || ContourUtils.isCrosshair(layerSet, null) || ContourUtils.isNonTarget(layerSet, null))
						return true;
					// check if contour from Pushtool exists (none of the flags above returns true)
					lornevia.data.model.DataSet grSet = layerSet.getDataSetAt(LAYER_PRIMITIVE, 0);
					if (ContourUtils.isContour(layerSet, grSet))
						return true;
                }
			}
			return false;
		}
	}
}
