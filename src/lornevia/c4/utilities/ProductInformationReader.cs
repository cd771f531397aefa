/*
 * Reads named values from the Information element of an XML catalog into a map. For each requested
 * name it takes the inner text of that child element, or an empty string when the child is absent.
 * Parse failures are swallowed, so the caller gets an empty or partly filled map.
 */
using System;
using System.Xml;

namespace lornevia.c4.utilities {
    public class ProductInformationReader {
        public static java.util.Map read(java.io.InputStream catalogStream, string[] attributes) {
            java.util.Map information = new java.util.HashMap();
            XmlDocument document = new XmlDocument();
            // A null resolver keeps external DTDs and entities from being fetched.
            document.XmlResolver = null;
            try
            {
                document.Load(new DotNetInputStream(catalogStream));
                // The first Information element anywhere in the document is used; with none, the
                // map stays empty.
                XmlNode informationNode = document.DocumentElement.SelectSingleNode("//Information");
                if (informationNode != null) {
                    for (int i = 0; i < attributes.Length; i++) {
                        XmlNode attributeNode = informationNode.SelectSingleNode("./" + attributes[i]);
                        string value = attributeNode == null ? "" : attributeNode.InnerText;
                        information.put(attributes[i], value);
                    }
                }
            }
            catch (Exception)
            {
            }
            return information;
        }

		public ProductInformationReader() {
		}
    }
}
