// Stand-in for the J# runtime (vjslib): java.text.Format, the base of the formats that turn values into text.
namespace java.text
{
    public abstract class Format
    {
        public string format(object obj)
        {
            return formatObject(obj);
        }

        /// <summary>The text of obj; an object the format can't take is an IllegalArgumentException.</summary>
        internal abstract string formatObject(object obj);

        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
