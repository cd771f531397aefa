namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// An integer voxel position.
    /// </summary>
    public class IntVec3D
    {
        public int X;
        public int Y;
        public int Z;

        public IntVec3D(int x, int y, int z)
        {
            X = x; Y = y; Z = z;
        }
    }
}
