using System.Windows.Forms;
using lornevia.data;

namespace lornevia.application.mirror.ui.thumbnailbar
{
	public partial class ThumbnailViewer
	{
		/// <summary>
		/// Puts the viewer on the tile inside the margin, with a data viewlet on its data port
		/// (the image and presentation are put there when the source changes). Added before the
		/// constructor hooks the mouse, so the viewer gets the tile's click and drag handling.
		/// </summary>
		private void initializeViewer()
		{
			this.viewer.Bounds = new System.Drawing.Rectangle(MARGIN, MARGIN, this.Width - 2 * MARGIN, this.Height - 2 * MARGIN);
			this.viewer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.viewer.port("#DataPort").connect(new DataViewlet());
			this.Controls.Add(this.viewer);
		}
	}
}
