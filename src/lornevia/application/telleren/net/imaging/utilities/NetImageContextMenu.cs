/*
 * Image context menu whose core is a NetImageContextMenuCore, so clearing graphics and listing
 * presentations use lock-step handling.
 */
namespace lornevia.application.telleren.net.imaging.utilities
{
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.imaging.viewer;
	
	public class NetImageContextMenu:ImageContextMenu
	{
		public NetImageContextMenu(KernelInteractor interactor):base(interactor)
		{
		}
		public override MirrorImageContextMenuCore initializeImageContextMenuCore()
		{
			MirrorImageContextMenuCore core = new NetImageContextMenuCore(this);
			return core;
		}
	}
}
