/*
 * Wraps the framework namespace manager behind lowercase method names and keeps a dictionary cache
 * from namespace URI to prefix, with keys compared case-insensitively. Each method that changes
 * bindings or scopes empties or trims that cache before delegating to the base manager, so a
 * prefix cached earlier is not reused after those changes.
 */
using System;
namespace lornevia.xml{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/xml/XmlNamespaceScope;")]
	public class XmlNamespaceManager:System.Xml.XmlNamespaceManager, XmlNamespaceScope
	{
		private System.Collections.Generic.Dictionary<string, string> hashByUri;

		static public System.String xmlUri()
		{
			return "http://www.w3.org/XML/1998/namespace";
		}
		static public System.String xmlnsUri()
		{
			return "http://www.w3.org/2000/xmlns/";
		}

		public XmlNamespaceManager():this(new XmlNameTable())
		{
		}
		public XmlNamespaceManager(XmlNameTable nameTable):base(nameTable)
		{
			hashByUri = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		}
		
		public virtual void  addNamespace(System.String prefix, System.String uri)
		{
			// The whole cache is dropped before the change, since rebinding a prefix can alter
			// the prefix of any URI, so lookupPrefix cannot return a stale one.
			hashByUri.Clear();
			AddNamespace(prefix, uri);
		}
		public virtual void  removeNamespace(System.String prefix, System.String uri)
		{
			// Only the cached entry for this URI is dropped, and other cached URIs keep their
			// prefixes.
			hashByUri.Remove(uri);
			RemoveNamespace(prefix, uri);
		}
		public virtual bool  popScope()
		{
			// Leaving a scope can bring back bindings it hid, so the whole cache is emptied first.
			hashByUri.Clear();
			return PopScope();
		}
		public virtual void  pushScope()
		{
			hashByUri.Clear();
			PushScope();
		}
		public virtual java.util.Iterator iterator()
		{
			// Copies the prefixes from the base enumerator into a list, so the returned iterator
			// walks that copy.
			java.util.ArrayList list = new java.util.ArrayList();
			System.Collections.IEnumerator valuesEnum = GetEnumerator();
			while (valuesEnum.MoveNext())
			{
				System.Object o = valuesEnum.Current;
				list.add(o);
			}
			return list.iterator();
		}
		public virtual bool  hasNamespace(System.String prefix)
		{
			return HasNamespace(prefix);
		}
		public virtual System.String lookupPrefix(System.String uri)
		{
			System.String retval = null;
			if (uri != null)
			{
				if (!hashByUri.TryGetValue(uri, out retval))
				{
					retval = LookupPrefix(uri);
					// Null and empty results are not cached, so an unbound URI or the default
					// namespace is looked up again on every call.
					if (!System.String.IsNullOrEmpty(retval))
					{
						hashByUri[uri] = retval;
					}
				}
			}
			return retval;
		}
		public virtual System.String lookupNamespace(System.String prefix)
		{
			// A null prefix returns null without reaching the base lookup.
			return prefix == null ? null : LookupNamespace(prefix);
		}
		public virtual System.String getDefaultNamespace()
		{
			return DefaultNamespace;
		}
		public virtual XmlNameTable getNameTable()
		{
			// The cast holds because both constructors here pass the base an XmlNameTable.
			return (XmlNameTable) NameTable;
		}
	}
}
