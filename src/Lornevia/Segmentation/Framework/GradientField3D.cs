/*
 * Computes the grey-value gradient of every voxel of an Image3D as a Vector3D and records the
 * largest gradient length along the way. The constructor fills the whole field at once, and Data
 * exposes that array directly. Each read of Magnitude or MagnitudeScaled builds a new Image3D from
 * the field; MagnitudeScaled also uses the recorded maximum. The field has the same [z, y, x]
 * shape as the source volume.
 */
using System;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// The grey-value gradient of a volume, by central differences (one-sided at the border), and its magnitude;
    /// indexed [z, y, x] like Image3D.
    /// </summary>
    public class GradientField3D
    {
        private Vector3D[,,] m_data;
        /// <summary>
        /// Starts at 0 and only grows, so a flat volume leaves it at 0; MagnitudeScaled relies on
        /// that to avoid dividing by zero.
        /// </summary>
        private double m_maxMagnitude;

        public GradientField3D(Image3D image)
        {
            int width = image.Width;
            int height = image.Height;
            int depth = image.DepthI;
            ushort[,,] data = image.Data;
            m_data = new Vector3D[depth, height, width];
            for (int z = 0; z < depth; z++)
            {
                // Neighbour indices are clamped to the volume, so the divisor is 2 inside and 1 at
                // a border: with depth 5, z = 0 uses slices 0 and 1 and z = 2 uses slices 1 and 3.
                // An axis of length 1 gives equal indices and a zero component.
                int zf = Math.Max(0, z - 1), zb = Math.Min(depth - 1, z + 1);
                for (int y = 0; y < height; y++)
                {
                    int yt = Math.Max(0, y - 1), yb = Math.Min(height - 1, y + 1);
                    for (int x = 0; x < width; x++)
                    {
                        int xl = Math.Max(0, x - 1), xr = Math.Min(width - 1, x + 1);
                        double gx = xr > xl ? (data[z, y, xr] - data[z, y, xl]) / (double)(xr - xl) : 0;
                        double gy = yb > yt ? (data[z, yb, x] - data[z, yt, x]) / (double)(yb - yt) : 0;
                        double gz = zb > zf ? (data[zb, y, x] - data[zf, y, x]) / (double)(zb - zf) : 0;
                        m_data[z, y, x] = new Vector3D(gx, gy, gz);
                        m_maxMagnitude = Math.Max(m_maxMagnitude, Math.Sqrt(gx * gx + gy * gy + gz * gz));
                    }
                }
            }
        }

        /// <summary>
        /// The gradient vectors, indexed [z, y, x].
        /// </summary>
        public Vector3D[,,] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// The gradient magnitude in grey values (rounded, at most 65535).
        /// </summary>
        public Image3D Magnitude
        {
            get { return magnitude(1); }
        }

        /// <summary>
        /// The gradient magnitude stretched linearly so that the largest becomes 65535.
        /// </summary>
        public Image3D MagnitudeScaled
        {
            // For example, a largest magnitude of 1000 gives a scale of 65.535, so that voxel
            // becomes 65535 and a voxel of magnitude 500 becomes 32768.
            get { return magnitude(m_maxMagnitude > 0 ? ushort.MaxValue / m_maxMagnitude : 1); }
        }

        private Image3D magnitude(double scale)
        {
            int depth = m_data.GetLength(0);
            int height = m_data.GetLength(1);
            int width = m_data.GetLength(2);
            Image3D result = new Image3D(width, height, depth);
            ushort[,,] data = result.Data;
            for (int z = 0; z < depth; z++)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Vector3D g = m_data[z, y, x];
                        // Math.Round rounds halves to even, and lengths above 65535 are clipped
                        // before the cast to ushort.
                        data[z, y, x] = (ushort)Math.Min(ushort.MaxValue, Math.Round(Math.Sqrt(g.X * g.X + g.Y * g.Y + g.Z * g.Z) * scale));
                    }
                }
            }
            return result;
        }
    }
}
