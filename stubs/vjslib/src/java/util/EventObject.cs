// Stand-in for the J# runtime (vjslib): java.util.EventObject, an event that knows its source.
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

        /// <summary>Java's Object.clone as subclasses reach it: a shallow copy.</summary>
        public virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
