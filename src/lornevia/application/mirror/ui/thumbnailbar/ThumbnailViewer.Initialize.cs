using System.Windows.Forms;
using lornevia.data;

namespace lornevia.application.mirror.ui.thumbnailbar
{
	public partial class ThumbnailViewer
	{
		/// <summary>
		/// Puts the viewer on the tile inside the margin, with its model (the tile's template), a
		/// data viewlet on the data port's pin "0" (the image and presentation are put there when the
		/// source changes) and a port holding the thumbnail's source, which a drag carries. The tile's
		/// window is made first: the renderer makes the viewer's window at once, and Mono leaves a
		/// child's window made before its parent's out of the parent's (the tile showed no image).
		/// Added before the constructor hooks the mouse, so the viewer and its image area get the
		/// tile's click and drag handling.
		/// </summary>
		private void initializeViewer()
		{
			this.viewer.Bounds = new System.Drawing.Rectangle(MARGIN, MARGIN, this.Width - 2 * MARGIN, this.Height - 2 * MARGIN);
			this.viewer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add(this.viewer);
			this.CreateControl();
			this.viewer.port("#ModelPort").connect(template());
			this.viewer.port("#DataPort").connect("0", new DataViewlet());
			this.viewer.addPort(new lornevia.core.Port.Definition(DATASOURCE_PORT, true));
		}
	}
}
