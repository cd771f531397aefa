// Stand-in for the J# runtime (vjslib): java.util.EventObject, the root of event classes, holding their source.
namespace java.util
{
    public class EventObject
    {
        protected object source;

        public EventObject(object source)
        {
            if (source == null)
            {
                throw new java.lang.IllegalArgumentException("null source");
            }
            this.source = source;
        }

        public virtual object getSource()
        {
            return source;
        }

        /// <summary>J#'s clone(): a shallow copy.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.javaClassName(GetType()) + "[source=" + source + "]";
        }
    }
}
