/*
 * Context menu core that clears graphics through NetUtils. For lock-step data views it lists the
 * presentations annotated for the current image through NetUtils; for any other view it defers to
 * the base core.
 */
namespace lornevia.application.telleren.net.imaging.utilities
{
	using System;
	using System.Collections;
	using lornevia.application.imaging.utilities;
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.application.telleren.net.ui.syncscroller;
	using lornevia.embryos.client.imaging;
	using lornevia.imaging.viewer;

	public class NetImageContextMenuCore:MirrorImageContextMenuCore
	{
		public NetImageContextMenuCore(ImageContextMenuUI ui):base(ui)
		{
		}
		public override void  clearGraphics(DataNode presentation, System.String layerId)
		{
			NetUtils.clearGraphics(presentation, layerId);
		}
		public override java.util.List getPresentations(KernelInteractor interactor)
		{
			java.util.List presentations = new java.util.ArrayList();
			DataView rawDataView = ImageUtils.getFirstDataView(interactor.getViewer());
			// The type test already rejects null, so a viewer without data views falls through to
			// the base lookup.
			if (rawDataView != null && rawDataView is LockStepDataViewReflector)
			{
				presentations = NetUtils.annotatedPresentations((LockStepDataViewReflector) rawDataView, (DataSet) interactor.image());
			}
			else
			{
				presentations = base.getPresentations(interactor);
			}
			return presentations;
		}
	}
}
