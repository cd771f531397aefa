using System.Drawing;
using System.Drawing.Drawing2D;

namespace lornevia.application.mirror.ui.thumbnailbar
{
	public partial class ThumbnailBarCLR
	{
		/// <summary>
		/// The image of a scroller: "arrow_left|right|up|down", with "_white" for a white arrow on
		/// a black bar (black otherwise), drawn as a filled triangle.
		/// </summary>
		private Image createImage(string name)
		{
			int size = SCROLLER_SIZE - 4;
			Bitmap image = new Bitmap(size, size);
			float a = size * 0.25f, b = size * 0.75f, m = size * 0.5f;
			PointF[] points;
			if (name.StartsWith("arrow_left"))
				points = new PointF[] { new PointF(b, a), new PointF(b, b), new PointF(a, m) };
			else if (name.StartsWith("arrow_right"))
				points = new PointF[] { new PointF(a, a), new PointF(a, b), new PointF(b, m) };
			else if (name.StartsWith("arrow_up"))
				points = new PointF[] { new PointF(a, b), new PointF(b, b), new PointF(m, a) };
			else
				points = new PointF[] { new PointF(a, a), new PointF(b, a), new PointF(m, b) };
			using (Graphics g = Graphics.FromImage(image))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.FillPolygon(name.EndsWith("_white") ? Brushes.White : Brushes.Black, points);
			}
			return image;
		}
	}
}
