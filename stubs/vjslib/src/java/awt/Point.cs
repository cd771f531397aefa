// Stand-in for the J# runtime (vjslib): java.awt.Point, a point in int coordinates.
namespace java.awt
{
    public class Point : java.awt.geom.Point2D
    {
        public int x;
        public int y;

        public Point() : this(0, 0)
        {
        }

        public Point(Point p) : this(p.x, p.y)
        {
        }

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override double getX()
        {
            return x;
        }

        public override double getY()
        {
            return y;
        }

        public virtual Point getLocation()
        {
            return new Point(x, y);
        }

        public virtual void setLocation(Point p)
        {
            setLocation(p.x, p.y);
        }

        public virtual void setLocation(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>Rounds each coordinate to the nearest int (halves up).</summary>
        public override void setLocation(double x, double y)
        {
            this.x = (int)System.Math.Floor(x + 0.5);
            this.y = (int)System.Math.Floor(y + 0.5);
        }

        public override bool Equals(object obj)
        {
            if (obj is Point)
            {
                Point pt = (Point)obj;
                return x == pt.x && y == pt.y;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "java.awt.Point[x=" + x + ",y=" + y + "]";
        }
    }
}
