using System;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// The grey-value gradient of an image, by central differences ((I(x+1) - I(x-1)) / 2; one-sided at the border),
    /// and its magnitude.
    /// </summary>
    public class GradientField
    {
        private Vector2D[,] m_data;
        private double m_maxMagnitude;

        public GradientField(Image2D image)
        {
            int width = image.Width;
            int height = image.Height;
            ushort[,] data = image.Data;
            m_data = new Vector2D[width, height];
            for (int x = 0; x < width; x++)
            {
                int xl = Math.Max(0, x - 1), xr = Math.Min(width - 1, x + 1);
                for (int y = 0; y < height; y++)
                {
                    int yt = Math.Max(0, y - 1), yb = Math.Min(height - 1, y + 1);
                    double gx = xr > xl ? (data[xr, y] - data[xl, y]) / (double)(xr - xl) : 0;
                    double gy = yb > yt ? (data[x, yb] - data[x, yt]) / (double)(yb - yt) : 0;
                    m_data[x, y] = new Vector2D(gx, gy);
                    m_maxMagnitude = Math.Max(m_maxMagnitude, Math.Sqrt(gx * gx + gy * gy));
                }
            }
        }

        /// <summary>
        /// The gradient vectors, indexed [x, y].
        /// </summary>
        public Vector2D[,] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// The gradient magnitude in grey values (rounded, at most 65535).
        /// </summary>
        public Image2D Magnetude
        {
            get { return magnitude(1); }
        }

        /// <summary>
        /// The gradient magnitude stretched linearly so that the largest becomes 65535.
        /// </summary>
        public Image2D MagnetudeScaled
        {
            get { return magnitude(m_maxMagnitude > 0 ? ushort.MaxValue / m_maxMagnitude : 1); }
        }

        private Image2D magnitude(double scale)
        {
            int width = m_data.GetLength(0);
            int height = m_data.GetLength(1);
            Image2D result = new Image2D(width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Vector2D g = m_data[x, y];
                    result[x, y] = (ushort)Math.Min(ushort.MaxValue, Math.Round(Math.Sqrt(g.X * g.X + g.Y * g.Y) * scale));
                }
            }
            return result;
        }
    }
}
