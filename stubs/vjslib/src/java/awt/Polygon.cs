// Stand-in for the J# runtime (vjslib): java.awt.Polygon, a closed outline of int points: npoints of them, held in
// the first npoints slots of xpoints and ypoints.
namespace java.awt
{
    public class Polygon
    {
        public int npoints;
        public int[] xpoints;
        public int[] ypoints;

        public Polygon()
        {
            xpoints = new int[4];
            ypoints = new int[4];
        }

        /// <summary>The first npoints of each array, copied.</summary>
        public Polygon(int[] xpoints, int[] ypoints, int npoints)
        {
            if (npoints > xpoints.Length || npoints > ypoints.Length)
            {
                throw new java.lang.IndexOutOfBoundsException("npoints > xpoints.length || npoints > ypoints.length");
            }
            if (npoints < 0)
            {
                throw new java.lang.NegativeArraySizeException("npoints < 0");
            }
            this.npoints = npoints;
            this.xpoints = new int[npoints];
            this.ypoints = new int[npoints];
            System.Array.Copy(xpoints, this.xpoints, npoints);
            System.Array.Copy(ypoints, this.ypoints, npoints);
        }

        /// <summary>Appends a point, doubling the arrays when they are full.</summary>
        public virtual void addPoint(int x, int y)
        {
            if (npoints >= xpoints.Length || npoints >= ypoints.Length)
            {
                int length = npoints * 2;
                if (length < 4)
                {
                    length = 4;
                }
                System.Array.Resize(ref xpoints, length);
                System.Array.Resize(ref ypoints, length);
            }
            xpoints[npoints] = x;
            ypoints[npoints] = y;
            npoints++;
        }

        /// <summary>Java's Object.clone as subclasses reach it: a shallow copy.</summary>
        public virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
