// Stand-in for the J# runtime (vjslib): java.text.ParseException, with the offset where parsing failed.
namespace java.text
{
    public class ParseException : java.lang.Exception
    {
        private readonly int errorOffset;

        public ParseException(string message, int errorOffset) : base(message)
        {
            this.errorOffset = errorOffset;
        }

        public virtual int getErrorOffset()
        {
            return errorOffset;
        }
    }
}
