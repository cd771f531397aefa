/*
 * Splits a command-line array into single-letter options and trailing positional parameters,
 * checked against a pattern string. The constructor does all the parsing up front. It walks args
 * with the shared iarg cursor, first reading a run of options, each stored under its second
 * character with the result of value(), then taking every remaining argument as a parameter.
 * option, contains, param and size only read the resulting map and list, and ToString rebuilds a
 * text form from them.
 */
using com.ms.vjsharp;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

namespace lornevia.util
{
	public class CmdLine
	{
		
		private string[] args;
		
		private int iarg;
		
		private java.util.HashMap options;
		
		private java.util.ArrayList @params;
		
		/// <summary>
		/// Lists the allowed option letters; a letter followed by '*' takes a value, so "ab*"
		/// allows flag -a and valued -b.
		/// </summary>
		private string pattern;
		
		public CmdLine(string[] args, string pattern)
		{
			CmdLine c = this;
			this.options = new java.util.HashMap();
			this.@params = new java.util.ArrayList();
			this.args = args;
			this.iarg = 0;
			this.pattern = pattern;
			// Options must come first; a repeated letter overwrites the earlier entry in the map.
			while (this.iarg < args.Length)
			{
				string text = args[this.iarg];
				if (!c.isOption(text))
				{
					break;
				}
				this.options.put(com.ms.vjsharp.lang.StringImpl.substring(text, 1, 2), c.value());
				this.iarg++;
			}
			// Once a parameter is seen, any later option-like argument is rejected, so
			// {"-a","x","-a"} throws.
			while (this.iarg < args.Length)
			{
				string text2 = args[this.iarg];
				if (c.isOption(text2))
				{
					throw new java.lang.IllegalArgumentException("invalid syntax.");
				}
				this.@params.add(text2);
				this.iarg++;
			}
		}
		
		public virtual string option(string key)
		{
			return com.ms.vjsharp.lang.StringCasts.genCastToString(this.options.get(key));
		}
		
		public virtual string param(int i)
		{
			return com.ms.vjsharp.lang.StringCasts.genCastToString(this.@params.get(i));
		}
		
		public virtual int size()
		{
			return this.@params.size();
		}
		
		/// <summary>
		/// Tells a flag option, stored with a null value, apart from one not given at all.
		/// </summary>
		public virtual bool contains(string key)
		{
			return this.options.containsKey(key);
		}
		
		private bool isOption(string arg)
		{
			int num;
			// A lone "-" or "/" has length 1 and so counts as a parameter.
			if (com.ms.vjsharp.lang.StringImpl.length(arg) > 1 && (com.ms.vjsharp.lang.StringImpl.startsWith(arg, "-") || com.ms.vjsharp.lang.StringImpl.startsWith(arg, "/")))
			{
				num = 1;
			}
			else
			{
				num = 0;
			}
			return num != 0;
		}
		
		private string value()
		{
			CmdLine p = this;
			string text = this.args[this.iarg];
			int num = com.ms.vjsharp.lang.StringImpl.indexOf(this.pattern, (int)com.ms.vjsharp.lang.StringImpl.charAt(text, 1));
			if (num < 0)
			{
				throw new java.lang.IllegalArgumentException(new java.lang.StringBuffer().append(text).append("- unknow option.").ToString());
			}
			string result;
			// With pattern "ab*", "-bfoo" yields "foo", while "-b" followed by "bar" yields "bar";
			// a value is trimmed.
			if (num + 1 < com.ms.vjsharp.lang.StringImpl.length(this.pattern) && com.ms.vjsharp.lang.StringImpl.charAt(this.pattern, num + 1) == '*')
			{
				java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer(com.ms.vjsharp.lang.StringImpl.substring(this.args[this.iarg], 2));
				if (stringBuffer.length() == 0 && this.iarg + 1 < this.args.Length && !p.isOption(this.args[this.iarg + 1]))
				{
					// Advancing iarg here makes the constructor's own increment skip the consumed
					// value.
					stringBuffer.append(this.args[this.iarg += 1]);
				}
				result = com.ms.vjsharp.lang.StringImpl.trim(stringBuffer.ToString());
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		public override string ToString()
		{
			java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
			java.util.Iterator iterator;
			for (iterator = this.options.entrySet().iterator(); iterator.hasNext(); )
			{
				if (stringBuffer.length() > 0)
				{
					stringBuffer.append(' ');
				}
				java.util.Map.Entry entry = (java.util.Map.Entry)iterator.next();
				stringBuffer.append('-').append(entry.getKey());
				if (entry.getValue() != null)
				{
					stringBuffer.append('=').append(entry.getValue());
				}
			}
			java.util.Iterator iterator2;
			// Each parameter is preceded by a space, even when no options were printed.
			for (iterator2 = this.@params.iterator(); iterator2.hasNext(); stringBuffer.append(iterator2.next()))
			{
				stringBuffer.append(' ');
			}
			return stringBuffer.ToString();
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		
		public virtual new object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
