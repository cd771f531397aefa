using System;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A grey-value volume of unsigned 16-bit voxels; Data is indexed [z, y, x].
    /// </summary>
    public class Image3D
    {
        private ushort[,,] m_data;

        public Image3D(int width, int height, int depth)
        {
            m_data = new ushort[depth, height, width];
        }

        /// <summary>
        /// A copy of the given volume.
        /// </summary>
        public Image3D(Image3D image)
        {
            m_data = (ushort[,,])image.m_data.Clone();
        }

        public int Width
        {
            get { return m_data.GetLength(2); }
        }

        public int Height
        {
            get { return m_data.GetLength(1); }
        }

        /// <summary>
        /// The number of slices.
        /// </summary>
        public int DepthI
        {
            get { return m_data.GetLength(0); }
        }

        public ushort[,,] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// The volume shrunk by the given factor on every axis: voxel (x, y, z) of the result is the mean of the
        /// voxels in the box of side factor centred on (x, y, z) * factor.
        /// </summary>
        public Image3D Downsample(double factor)
        {
            int width = Math.Max(1, (int)(Width / factor));
            int height = Math.Max(1, (int)(Height / factor));
            int depth = Math.Max(1, (int)(DepthI / factor));
            Image3D result = new Image3D(width, height, depth);
            for (int z = 0; z < depth; z++)
            {
                int z0 = Math.Max(0, (int)Math.Ceiling(z * factor - factor / 2));
                int z1 = Math.Min(DepthI, (int)Math.Ceiling(z * factor + factor / 2));
                for (int y = 0; y < height; y++)
                {
                    int y0 = Math.Max(0, (int)Math.Ceiling(y * factor - factor / 2));
                    int y1 = Math.Min(Height, (int)Math.Ceiling(y * factor + factor / 2));
                    for (int x = 0; x < width; x++)
                    {
                        int x0 = Math.Max(0, (int)Math.Ceiling(x * factor - factor / 2));
                        int x1 = Math.Min(Width, (int)Math.Ceiling(x * factor + factor / 2));
                        long sum = 0;
                        int count = 0;
                        for (int iz = z0; iz < z1; iz++)
                        {
                            for (int iy = y0; iy < y1; iy++)
                            {
                                for (int ix = x0; ix < x1; ix++)
                                {
                                    sum += m_data[iz, iy, ix];
                                    count++;
                                }
                            }
                        }
                        result.m_data[z, y, x] = (ushort)(count > 0 ? (sum + count / 2) / count : 0);
                    }
                }
            }
            return result;
        }
    }
}
