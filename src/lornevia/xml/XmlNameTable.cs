using System;
namespace lornevia.xml{
	/// <summary>
	/// Exposes NameTable's Add and Get under lower-case names.
	/// </summary>
	public class XmlNameTable:System.Xml.NameTable
	{
		public virtual System.String add(System.String name)
		{
			System.String retval = Add(name);
			return retval;
		}
		public virtual System.String get(System.String name)
		{
			System.String retval = Get(name);
			return retval;
		}
	}
}
