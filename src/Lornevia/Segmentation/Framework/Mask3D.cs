namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// A binary volume, indexed [z, y, x] like Image3D.
    /// </summary>
    public class Mask3D
    {
        private bool[,,] m_data;

        public Mask3D(int width, int height, int depth)
        {
            m_data = new bool[depth, height, width];
        }

        public bool this[int z, int y, int x]
        {
            get { return m_data[z, y, x]; }
            set { m_data[z, y, x] = value; }
        }
    }
}
