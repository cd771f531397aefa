/*
 * Reads an XML services document from a file, lists the names of its application entries, and
 * writes a document back to a file as text. loadXML yields the parsed root or null; getTitles
 * walks the root field's children, and save serializes the dcmservicesDoc field into the
 * dcmservicesFile path.
 */
using static lornevia.xml.xpath.XPath;
using lornevia.xml;

namespace lornevia.application.ui.dicomnodeeditor
{
	public partial class DcmServicesXML
	{
		/// <summary>The services document of a file, or null when it is missing or can't be read.</summary>
		private lornevia.xml.xpath.XPath.Root loadXML(string file)
		{
			// A missing file is logged and gives null rather than an exception.
			if (!System.IO.File.Exists(file))
			{
				logger.error("DICOM services file [" + file + "] not found.");
				return null;
			}
			java.io.Reader reader = new java.io.FileReader(file);
			try
			{
				// A parse failure is caught below, so callers see null either way.
				return lornevia.xml.xpath.XPath.Root.read(reader, new XmlNamespaceManager());
			}
			catch (System.Exception e)
			{
				logger.error("Could not read [" + file + "]: " + e.Message);
				return null;
			}
			finally
			{
				reader.close();
			}
		}

		/// <summary>The names of the application entries.</summary>
		public virtual string[] getTitles()
		{
			java.util.List result = new java.util.ArrayList();
			java.util.Iterator children = root.children();
			while (children.hasNext())
			{
				// The cast skips children that are not elements, such as text nodes.
				Element element = children.next() as Element;
				if (element != null && element.name().Equals("application") && element.attribute("name") != null)
					result.add(element.attribute("name").value());
			}
			return (string[]) result.toArray(new string[0]);
		}

		/// <summary>Writes the document back to its file.</summary>
		public virtual void save()
		{
			// The document is built in memory first, so the file is written only after
			// serialization has finished.
			java.io.StringWriter text = new java.io.StringWriter();
			XmlWriter writer = new XmlWriter(text);
			new Writer(writer, new XmlNamespaceManager()).write(dcmservicesDoc);
			writer.close();
			// WriteAllText replaces the whole file.
			System.IO.File.WriteAllText(dcmservicesFile, text.ToString());
		}
	}
}
