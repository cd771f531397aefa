// Stand-in for the J# runtime (vjslib): java.awt.Rectangle, an int x, y, width and height. A rectangle whose width or
// height is not positive is empty.
namespace java.awt
{
    /// <summary>
    /// Unlike Java's Rectangle, this class derives from no Rectangle2D and implements no Shape, so
    /// members Java inherits, such as getCenterX or contains(double, double), are absent.
    /// Rectangle's own intersects, union and translate are absent too.
    /// </summary>
    public class Rectangle
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public Rectangle() : this(0, 0, 0, 0)
        {
        }

        public Rectangle(Rectangle r) : this(r.x, r.y, r.width, r.height)
        {
        }

        public Rectangle(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rectangle(int width, int height) : this(0, 0, width, height)
        {
        }

        public Rectangle(Point p, Dimension d) : this(p.x, p.y, d.width, d.height)
        {
        }

        public Rectangle(Point p) : this(p.x, p.y, 0, 0)
        {
        }

        public Rectangle(Dimension d) : this(0, 0, d.width, d.height)
        {
        }

        public virtual double getX()
        {
            return x;
        }

        public virtual double getY()
        {
            return y;
        }

        public virtual double getWidth()
        {
            return width;
        }

        public virtual double getHeight()
        {
            return height;
        }

        public virtual Rectangle getBounds()
        {
            return new Rectangle(x, y, width, height);
        }

        public virtual void setBounds(Rectangle r)
        {
            setBounds(r.x, r.y, r.width, r.height);
        }

        public virtual void setBounds(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>The smallest int rectangle that holds the given one.</summary>
        public virtual void setRect(double x, double y, double width, double height)
        {
            int x0 = (int)System.Math.Floor(x);
            int y0 = (int)System.Math.Floor(y);
            int x1 = (int)System.Math.Ceiling(x + width);
            int y1 = (int)System.Math.Ceiling(y + height);
            setBounds(x0, y0, x1 - x0, y1 - y0);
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

        public virtual Dimension getSize()
        {
            return new Dimension(width, height);
        }

        public virtual void setSize(Dimension d)
        {
            setSize(d.width, d.height);
        }

        public virtual void setSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public virtual bool contains(Point p)
        {
            return contains(p.x, p.y);
        }

        /// <summary>True when (X, Y) lies inside: the left and top edges belong to the rectangle, the right and
        /// bottom ones don't.</summary>
        public virtual bool contains(int X, int Y)
        {
            int w = width;
            int h = height;
            if ((w | h) < 0)
            {
                return false;
            }
            if (X < x || Y < y)
            {
                return false;
            }
            w += x;
            h += y;
            // a sum that overflowed still counts as reaching past the point
            return (w < x || w > X) && (h < y || h > Y);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Rectangle))
            {
                return false;
            }
            Rectangle r = (Rectangle)obj;
            return x == r.x && y == r.y && width == r.width && height == r.height;
        }

        public override int GetHashCode()
        {
            long bits = java.lang.Double.doubleToLongBits(x);
            bits += java.lang.Double.doubleToLongBits(y) * 37;
            bits += java.lang.Double.doubleToLongBits(width) * 43;
            bits += java.lang.Double.doubleToLongBits(height) * 47;
            return ((int)bits) ^ ((int)(bits >> 32));
        }

        public override string ToString()
        {
            return "java.awt.Rectangle[x=" + x + ",y=" + y + ",width=" + width + ",height=" + height + "]";
        }
    }
}
