using System;

namespace lornevia.application.ui.volumeprotocol
{
	public partial class ProtocolControl
	{
		public partial class ProtocolBrowserContextMenu
		{
			/**
			* Puts the volume back as the selected protocol has it: the protocol is applied
			* again and the segmentation seeds are dropped.
			*
			* @param sender  not used.
			* @param e  not used.
			*/
			private void resetVolume(System.Object sender, EventArgs e)
			{
				((lornevia.imaging.volume.ProtocolBrowser)browser).apply();
				owner.core.resetSegmentationSeeds();
			}
		}
	}
}
