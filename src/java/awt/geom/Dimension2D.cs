/*
 * Holds a width and height whose storage is left to subclasses through the abstract getters and
 * setter; setSize(Dimension2D) copies through them, and MemberwiseClone calls ObjectImpl.clone
 * before the shallow .NET copy.
 */
using com.ms.vjsharp.lang;
using java.lang;

namespace java.awt.geom
{
    public abstract partial class Dimension2D : java.lang.Cloneable
    {
        public abstract double getWidth();

        public abstract double getHeight();

        public abstract void setSize(double w, double h);

        public Dimension2D()
        {
        }

        /// <summary>
        /// Copies only the two values through the abstract setter, so subclasses decide how they
        /// are stored.
        /// </summary>
        public virtual void setSize(Dimension2D d)
        {
            setSize(d.getWidth(), d.getHeight());
        }

        public virtual object MemberwiseClone()
        {
            try
            {
                // The result of this call is discarded; only base.MemberwiseClone produces the
                // returned copy.
                ObjectImpl.clone((object)this);
                return base.MemberwiseClone();
            }
            catch (CloneNotSupportedException ex)
            {
                // A CloneNotSupportedException is rethrown as InternalError carrying its text.
                throw new InternalError(((Throwable)ex).ToString());
            }
        }

        public override string ToString()
        {
            return ObjectImpl.jloToString((object)this);
        }
    }
}
