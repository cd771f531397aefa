namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// The grey-value histogram of a volume: one bin for each value from 0 to the largest value present
    /// (at least the bins 0 and 1).
    /// </summary>
    public class Histogram
    {
        private int[] m_data;
        private int m_numSamples;

        public Histogram(Image3D image)
        {
            ushort[,,] data = image.Data;
            int max = 0;
            foreach (ushort value in data)
            {
                if (value > max)
                    max = value;
            }
            m_data = new int[System.Math.Max(2, max + 1)];
            foreach (ushort value in data)
            {
                m_data[value]++;
            }
            m_numSamples = data.Length;
        }

        /// <summary>
        /// The counts, indexed by grey value.
        /// </summary>
        public int[] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// The number of bins.
        /// </summary>
        public int Length
        {
            get { return m_data.Length; }
        }

        /// <summary>
        /// The number of voxels counted.
        /// </summary>
        public int NumSamples
        {
            get { return m_numSamples; }
        }
    }
}
