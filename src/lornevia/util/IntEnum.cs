/*
 * Holds named integer constants for subclasses: ToString returns the name, and parse and fromValue
 * search a caller-supplied array by name or by number.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
    /// <summary>
    /// Base type for named constants that carry an integer value.
    /// </summary>
    public abstract class IntEnum
    {

		private readonly string name;

		private readonly int value;

		public IntEnum(string name, int value)
		{
			this.name = name;
			this.value = value;
		}

		public sealed override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Sealed at reference equality, so two instances with equal name and value are still
		/// unequal.
		/// </summary>
		public sealed override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public sealed override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public int intValue()
		{
			return value;
		}

		/// <summary>
		/// Names match ignoring case and the first hit wins, e.g. "red" finds an entry named RED;
		/// returns null on no match.
		/// </summary>
		public static IntEnum parse(IntEnum[] match, string format)
		{
			for (int i = 0; i < match.Length; i++)
			{
				if (StringImpl.equalsIgnoreCase(match[i].ToString(), format))
				{
					return match[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Linear scan; if values repeat, the earlier array entry is returned, and null if none.
		/// </summary>
		public static IntEnum fromValue(IntEnum[] match, int value)
		{
			for (int i = 0; i < match.Length; i++)
			{
				if (match[i].intValue() == value)
				{
					return match[i];
				}
			}

			return null;
		}

		public virtual System.Object MemberwiseClone()
		{
			object o = this;
            com.ms.vjsharp.lang.ObjectImpl.clone(o);
			return base.MemberwiseClone();
		}
	}
}
