namespace lornevia.util
{
	/// <summary>
	/// Splits a string into tokens at any of the delimiter characters, as
	/// java.util.StringTokenizer does; with returnDelims each delimiter is a token too.
	/// </summary>
	public class Tokenizer : java.util.StringTokenizer
	{
		public Tokenizer(string str, string delim) : base(str, delim)
		{
		}

		public Tokenizer(string str, string delim, bool returnDelims) : base(str, delim, returnDelims)
		{
		}
	}
}
