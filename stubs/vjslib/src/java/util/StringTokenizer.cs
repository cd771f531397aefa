// Stand-in for the J# runtime (vjslib): java.util.StringTokenizer, which splits a string at any of its delimiter
// characters (blank, tab, newline, carriage return and form feed unless given), optionally handing out the
// delimiters as tokens too.
namespace java.util
{
    /// <summary>
    /// Walks the string with two scanners from currentPosition. skipDelimiters steps over delimiter
    /// characters, but never while delimiters are returned as tokens. scanToken steps to the next
    /// delimiter, or over one delimiter when that delimiter is itself the token. nextToken,
    /// hasMoreTokens and countTokens all use that pair.
    /// </summary>
    public class StringTokenizer : Enumeration
    {
        private int currentPosition;
        private readonly int maxPosition;
        private readonly string str;
        private string delimiters;
        private readonly bool retDelims;

        public StringTokenizer(string str, string delim, bool returnDelims)
        {
            if (str == null)
            {
                throw new java.lang.NullPointerException();
            }
            this.str = str;
            maxPosition = str.Length;
            delimiters = delim;
            retDelims = returnDelims;
        }

        public StringTokenizer(string str, string delim) : this(str, delim, false)
        {
        }

        public StringTokenizer(string str) : this(str, " \t\n\r\f", false)
        {
        }

        private int skipDelimiters(int startPos)
        {
            if (delimiters == null)
            {
                throw new java.lang.NullPointerException();
            }
            int position = startPos;
            while (!retDelims && position < maxPosition && delimiters.IndexOf(str[position]) >= 0)
            {
                position++;
            }
            return position;
        }

        private int scanToken(int startPos)
        {
            int position = startPos;
            while (position < maxPosition && delimiters.IndexOf(str[position]) < 0)
            {
                position++;
            }
            if (retDelims && startPos == position && position < maxPosition)
            {
                position++;
            }
            return position;
        }

        public virtual bool hasMoreTokens()
        {
            return skipDelimiters(currentPosition) < maxPosition;
        }

        public virtual string nextToken()
        {
            currentPosition = skipDelimiters(currentPosition);
            if (currentPosition >= maxPosition)
            {
                throw new NoSuchElementException();
            }
            int start = currentPosition;
            currentPosition = scanToken(currentPosition);
            return str.Substring(start, currentPosition - start);
        }

        public virtual string nextToken(string delim)
        {
            delimiters = delim;
            return nextToken();
        }

        public virtual bool hasMoreElements()
        {
            return hasMoreTokens();
        }

        public virtual object nextElement()
        {
            return nextToken();
        }

        public virtual int countTokens()
        {
            int count = 0;
            int currpos = currentPosition;
            while (currpos < maxPosition)
            {
                currpos = skipDelimiters(currpos);
                if (currpos >= maxPosition)
                {
                    break;
                }
                currpos = scanToken(currpos);
                count++;
            }
            return count;
        }
    }
}
