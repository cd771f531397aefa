// Stand-in for the J# runtime (vjslib): java.awt.Dimension, an int width and height.
namespace java.awt
{
    public class Dimension
    {
        public int width;
        public int height;

        public Dimension() : this(0, 0)
        {
        }

        public Dimension(Dimension d) : this(d.width, d.height)
        {
        }

        public Dimension(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public virtual double getWidth()
        {
            return width;
        }

        public virtual double getHeight()
        {
            return height;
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

        public override bool Equals(object obj)
        {
            if (!(obj is Dimension))
            {
                return false;
            }
            Dimension d = (Dimension)obj;
            return width == d.width && height == d.height;
        }

        public override int GetHashCode()
        {
            int sum = width + height;
            return sum * (sum + 1) / 2 + width;
        }

        public override string ToString()
        {
            return "java.awt.Dimension[width=" + width + ",height=" + height + "]";
        }
    }
}
