// Stand-in for the J# runtime (vjslib): java.awt.AWTEvent, an event with a numeric type id; ids above
// RESERVED_ID_MAX (1999) are the program's own.
namespace java.awt
{
    public abstract class AWTEvent : java.util.EventObject
    {
        protected int id;

        public AWTEvent(object source, int id) : base(source)
        {
            this.id = id;
        }
    }
}
