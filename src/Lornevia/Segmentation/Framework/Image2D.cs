using System;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A grey-value image of unsigned 16-bit pixels, indexed [x, y]. Data is laid out x by x (the pixel (x, y) lies at
    /// x * Height + y), as the pointer filters of ImageProcessing read it.
    /// </summary>
    public class Image2D
    {
        private ushort[,] m_data;

        public Image2D(int width, int height)
        {
            m_data = new ushort[width, height];
        }

        /// <summary>
        /// A copy of the given image.
        /// </summary>
        public Image2D(Image2D image)
        {
            m_data = (ushort[,])image.m_data.Clone();
        }

        public int Width
        {
            get { return m_data.GetLength(0); }
        }

        public int Height
        {
            get { return m_data.GetLength(1); }
        }

        public ushort[,] Data
        {
            get { return m_data; }
        }

        public ushort this[int x, int y]
        {
            get { return m_data[x, y]; }
            set { m_data[x, y] = value; }
        }

        /// <summary>
        /// The largest pixel value (0 for an empty image).
        /// </summary>
        public int Max
        {
            get
            {
                int max = 0;
                foreach (ushort value in m_data)
                {
                    if (value > max)
                        max = value;
                }
                return max;
            }
        }

        /// <summary>
        /// True when every pixel fits in 8 bits.
        /// </summary>
        public bool Is8Bit
        {
            get { return Max <= byte.MaxValue; }
        }

        /// <summary>
        /// The image shrunk by the given factor: pixel (x, y) of the result is the mean of the pixels in the box of
        /// side factor centred on (x * factor, y * factor), so a position found in the result maps back by
        /// multiplying it by factor.
        /// </summary>
        public Image2D Downsample(double factor)
        {
            int width = Math.Max(1, (int)(Width / factor));
            int height = Math.Max(1, (int)(Height / factor));
            Image2D result = new Image2D(width, height);
            for (int x = 0; x < width; x++)
            {
                int x0 = Math.Max(0, (int)Math.Ceiling(x * factor - factor / 2));
                int x1 = Math.Min(Width, (int)Math.Ceiling(x * factor + factor / 2));
                for (int y = 0; y < height; y++)
                {
                    int y0 = Math.Max(0, (int)Math.Ceiling(y * factor - factor / 2));
                    int y1 = Math.Min(Height, (int)Math.Ceiling(y * factor + factor / 2));
                    long sum = 0;
                    int count = 0;
                    for (int ix = x0; ix < x1; ix++)
                    {
                        for (int iy = y0; iy < y1; iy++)
                        {
                            sum += m_data[ix, iy];
                            count++;
                        }
                    }
                    result.m_data[x, y] = (ushort)(count > 0 ? (sum + count / 2) / count : 0);
                }
            }
            return result;
        }
    }
}
