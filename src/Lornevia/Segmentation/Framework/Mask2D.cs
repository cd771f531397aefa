using System;
using System.Collections.Generic;
using System.Drawing;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A binary image, indexed [x, y] like Image2D.
    /// </summary>
    public class Mask2D
    {
        private bool[,] m_data;

        public Mask2D(int width, int height)
        {
            m_data = new bool[width, height];
        }

        /// <summary>
        /// A copy of the given mask.
        /// </summary>
        public Mask2D(Mask2D mask)
        {
            m_data = (bool[,])mask.m_data.Clone();
        }

        public int Width
        {
            get { return m_data.GetLength(0); }
        }

        public int Height
        {
            get { return m_data.GetLength(1); }
        }

        public bool[,] Data
        {
            get { return m_data; }
        }

        public bool this[int x, int y]
        {
            get { return m_data[x, y]; }
            set { m_data[x, y] = value; }
        }

        /// <summary>
        /// The number of pixels set.
        /// </summary>
        public int Area
        {
            get
            {
                int area = 0;
                foreach (bool set in m_data)
                {
                    if (set)
                        area++;
                }
                return area;
            }
        }

        /// <summary>
        /// Sets every pixel whose position lies inside the closed polygon through the given points (even-odd rule;
        /// a pixel on a left or top edge is inside, on a right or bottom edge outside, so a square from (2, 2) to
        /// (6, 6) sets 4 x 4 pixels). Parts outside the mask are clipped.
        /// </summary>
        public void AddContourn(PointF[] contour)
        {
            if (contour == null || contour.Length < 3)
                return;
            List<double> crossings = new List<double>();
            for (int y = 0; y < Height; y++)
            {
                crossings.Clear();
                for (int i = 0; i < contour.Length; i++)
                {
                    PointF p1 = contour[i];
                    PointF p2 = contour[(i + 1) % contour.Length];
                    // half-open in y, so a vertex shared by two edges is counted once
                    if ((p1.Y <= y && y < p2.Y) || (p2.Y <= y && y < p1.Y))
                    {
                        crossings.Add(p1.X + (y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y));
                    }
                }
                crossings.Sort();
                for (int k = 0; k + 1 < crossings.Count; k += 2)
                {
                    int x0 = Math.Max(0, (int)Math.Ceiling(crossings[k]));
                    int x1 = Math.Min(Width, (int)Math.Ceiling(crossings[k + 1]));
                    for (int x = x0; x < x1; x++)
                    {
                        m_data[x, y] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the pixels of the given mask (of the same size) to this one.
        /// </summary>
        public void Or(Mask2D mask)
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    m_data[x, y] |= mask.m_data[x, y];
                }
            }
        }

        /// <summary>
        /// Clears the pixels that are set in the given mask (of the same size).
        /// </summary>
        public void Minus(Mask2D mask)
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (mask.m_data[x, y])
                        m_data[x, y] = false;
                }
            }
        }
    }
}
