// Stand-in for the J# runtime (vjslib): java.awt.geom.Point2D, a point in double coordinates, with its Float and
// Double forms.
namespace java.awt.geom
{
    /// <summary>
    /// Java's Point2D overrides clone() to copy the point, but this stub declares Cloneable with no
    /// clone. It also lacks Java's instance distanceSq and distance(double, double) overloads.
    /// </summary>
    public abstract class Point2D : java.lang.Cloneable
    {
        public class Float : Point2D
        {
            public float x;
            public float y;

            public Float()
            {
            }

            public Float(float x, float y)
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

            public virtual void setLocation(float x, float y)
            {
                this.x = x;
                this.y = y;
            }

            public override void setLocation(double x, double y)
            {
                this.x = (float)x;
                this.y = (float)y;
            }

            public override string ToString()
            {
                return "Point2D.Float[" + global::java.lang.Float.toString(x) + ", " + global::java.lang.Float.toString(y) + "]";
            }
        }

        public class Double : Point2D
        {
            public double x;
            public double y;

            public Double()
            {
            }

            public Double(double x, double y)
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

            public override void setLocation(double x, double y)
            {
                this.x = x;
                this.y = y;
            }

            public override string ToString()
            {
                return "Point2D.Double[" + global::java.lang.Double.toString(x) + ", " + global::java.lang.Double.toString(y) + "]";
            }
        }

        protected Point2D()
        {
        }

        public abstract double getX();

        public abstract double getY();

        public abstract void setLocation(double x, double y);

        public virtual void setLocation(Point2D p)
        {
            setLocation(p.getX(), p.getY());
        }

        public static double distanceSq(double x1, double y1, double x2, double y2)
        {
            x1 -= x2;
            y1 -= y2;
            return x1 * x1 + y1 * y1;
        }

        public static double distance(double x1, double y1, double x2, double y2)
        {
            return System.Math.Sqrt(distanceSq(x1, y1, x2, y2));
        }

        public virtual double distance(Point2D pt)
        {
            return distance(getX(), getY(), pt.getX(), pt.getY());
        }

        public override bool Equals(object obj)
        {
            if (obj is Point2D)
            {
                Point2D p = (Point2D)obj;
                return getX() == p.getX() && getY() == p.getY();
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            long bits = global::java.lang.Double.doubleToLongBits(getX());
            bits ^= global::java.lang.Double.doubleToLongBits(getY()) * 31;
            return ((int)bits) ^ ((int)(bits >> 32));
        }
    }
}
