/*
 * Exposes the inherited name table's Add and Get through lowercase method names.
 */
using System;
namespace lornevia.xml{
	public class XmlNameTable:System.Xml.NameTable
	{
		public virtual System.String add(System.String name)
		{
			return Add(name);
		}
		public virtual System.String get(System.String name)
		{
			return Get(name);
		}
	}
}
