// Stand-in for the J# runtime (vjslib): java.awt.Rectangle, an int x, y, width and height. A rectangle whose width or
// height is not positive is empty.
namespace java.awt
{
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

        public virtual void translate(int dx, int dy)
        {
            this.x += dx;
            this.y += dy;
        }

        public virtual bool isEmpty()
        {
            return width <= 0 || height <= 0;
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

        public virtual bool contains(Rectangle r)
        {
            return contains(r.x, r.y, r.width, r.height);
        }

        public virtual bool contains(int X, int Y, int W, int H)
        {
            int w = width;
            int h = height;
            if ((w | h | W | H) < 0)
            {
                return false;
            }
            if (X < x || Y < y)
            {
                return false;
            }
            w += x;
            W += X;
            if (W <= X)
            {
                if (w >= x || W > w)
                {
                    return false;
                }
            }
            else if (w >= x && W > w)
            {
                return false;
            }
            h += y;
            H += Y;
            if (H <= Y)
            {
                if (h >= y || H > h)
                {
                    return false;
                }
            }
            else if (h >= y && H > h)
            {
                return false;
            }
            return true;
        }

        public virtual bool intersects(Rectangle r)
        {
            int tw = width;
            int th = height;
            int rw = r.width;
            int rh = r.height;
            if (rw <= 0 || rh <= 0 || tw <= 0 || th <= 0)
            {
                return false;
            }
            int tx = x;
            int ty = y;
            int rx = r.x;
            int ry = r.y;
            rw += rx;
            rh += ry;
            tw += tx;
            th += ty;
            return (rw < rx || rw > tx) && (rh < ry || rh > ty) && (tw < tx || tw > rx) && (th < ty || th > ry);
        }

        /// <summary>The common part of both; empty (negative width or height) when they don't meet.</summary>
        public virtual Rectangle intersection(Rectangle r)
        {
            int tx1 = x;
            int ty1 = y;
            long tx2 = (long)tx1 + width;
            long ty2 = (long)ty1 + height;
            long rx2 = (long)r.x + r.width;
            long ry2 = (long)r.y + r.height;
            if (tx1 < r.x)
            {
                tx1 = r.x;
            }
            if (ty1 < r.y)
            {
                ty1 = r.y;
            }
            if (tx2 > rx2)
            {
                tx2 = rx2;
            }
            if (ty2 > ry2)
            {
                ty2 = ry2;
            }
            tx2 -= tx1;
            ty2 -= ty1;
            return new Rectangle(tx1, ty1, (int)System.Math.Max(tx2, int.MinValue), (int)System.Math.Max(ty2, int.MinValue));
        }

        /// <summary>The smallest rectangle holding both; an empty one (negative size) counts for nothing.</summary>
        public virtual Rectangle union(Rectangle r)
        {
            if ((width | height) < 0)
            {
                return new Rectangle(r);
            }
            if ((r.width | r.height) < 0)
            {
                return new Rectangle(this);
            }
            int tx1 = System.Math.Min(x, r.x);
            int ty1 = System.Math.Min(y, r.y);
            long tx2 = System.Math.Max((long)x + width, (long)r.x + r.width) - tx1;
            long ty2 = System.Math.Max((long)y + height, (long)r.y + r.height) - ty1;
            return new Rectangle(tx1, ty1, (int)System.Math.Min(tx2, int.MaxValue), (int)System.Math.Min(ty2, int.MaxValue));
        }

        public virtual void add(Point p)
        {
            add(p.x, p.y);
        }

        public virtual void add(int newx, int newy)
        {
            int x1 = System.Math.Min(x, newx);
            int x2 = System.Math.Max(x + width, newx);
            int y1 = System.Math.Min(y, newy);
            int y2 = System.Math.Max(y + height, newy);
            setBounds(x1, y1, x2 - x1, y2 - y1);
        }

        public virtual void add(Rectangle r)
        {
            setBounds(union(r));
        }

        public virtual void grow(int h, int v)
        {
            setBounds(x - h, y - v, width + 2 * h, height + 2 * v);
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
            long bits = java.awt.geom.Point2D.doubleToLongBits(x);
            bits += java.awt.geom.Point2D.doubleToLongBits(y) * 37;
            bits += java.awt.geom.Point2D.doubleToLongBits(width) * 43;
            bits += java.awt.geom.Point2D.doubleToLongBits(height) * 47;
            return ((int)bits) ^ ((int)(bits >> 32));
        }

        public override string ToString()
        {
            return "java.awt.Rectangle[x=" + x + ",y=" + y + ",width=" + width + ",height=" + height + "]";
        }
    }
}
