using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.xml
{
	/// <summary>
	/// An infoset read from an infoset document, the XML form that InfosetReader reads: an
	/// "infoset" element holding attribute, module and set definitions. Attributes without a tag
	/// get transient tags, which callers look up by name.
	/// </summary>
	public class XmlInfoset : Infoset
	{
		/// <summary>
		/// Reads the document held as the string resource "Infoset" of the resources. The infoset
		/// belongs to the current infospace, under the namespace "urn:" and the resources' name
		/// unless the document names its own, and is bound there to the resources' name as prefix,
		/// so that documents of its namespace (templates) resolve to it.
		/// </summary>
		public XmlInfoset(System.Resources.ResourceManager resources)
			: base(ContextBroker.infospace(), "urn:" + resources.BaseName)
		{
			java.io.Reader reader = new java.io.StringReader(resources.GetString("Infoset"));
			try
			{
				InfosetReader.read(this, reader);
			}
			finally
			{
				reader.close();
			}
			getInfospace().addInfoset(resources.BaseName, this);
		}

		/// <summary>
		/// Returns the infoset bound to the prefix in the current infospace, reading it first, when
		/// no infoset has the prefix yet, from the resource beside the class. Its namespace is
		/// "urn:" + the class name + "/" + the resource name.
		/// </summary>
		public static Infoset load(java.lang.Class klass, string prefix, string resource)
		{
			Infospace infospace = ContextBroker.infospace();
			lock (infospace)
			{
				Infoset infoset = infospace.getInfosetByPrefix(prefix);
				if (infoset == null)
				{
					infoset = infospace.createInfoset(prefix, "urn:" + klass.getName() + "/" + resource);
					java.io.Reader reader = Preference.getReader(klass, resource);
					try
					{
						InfosetReader.read(infoset, reader);
					}
					finally
					{
						reader.close();
					}
				}
				return infoset;
			}
		}
	}
}
