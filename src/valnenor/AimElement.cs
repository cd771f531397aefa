using System.Xml;

namespace valnenor
{
    /// <summary>
    /// The AIM 3.0 XML elements the proxies keep their data in, in place of aim_lib's native model objects.
    /// </summary>
    internal static class AimElement
    {
        internal const string NameSpace = "gme://caCORE.caCORE/3.2/edu.northwestern.radiology.AIM";
        internal const string XsiNameSpace = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Adds a new element with the cagridId every AIM element carries and the required attributes it is
        /// given, empty until set; xsiType names the concrete AIM type where the schema's type is abstract
        /// (shapes, coordinates, image references).
        /// </summary>
        internal static XmlElement add(XmlNode parent, string name, string xsiType, params string[] attributes)
        {
            XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement element = document.CreateElement(name, NameSpace);
            element.SetAttribute("cagridId", "0");
            if (xsiType != null)
            {
                element.SetAttributeNode(document.CreateAttribute("xsi", "type", XsiNameSpace)).Value = xsiType;
            }
            foreach (string attribute in attributes)
            {
                element.SetAttribute(attribute, "");
            }
            return (XmlElement)parent.AppendChild(element);
        }

        /// <summary>
        /// Replaces parent's collection element by one holding copies of items, named itemName (aim_lib's
        /// setters copy what they are given). The elements named in following are moved behind it, to keep
        /// the schema's order.
        /// </summary>
        internal static XmlElement setCollection(XmlElement parent, string collection, string itemName, XmlElement[] items, params string[] following)
        {
            XmlElement old = parent[collection, NameSpace];
            if (old != null)
            {
                parent.RemoveChild(old);
            }
            XmlElement wrapper = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(collection, NameSpace));
            foreach (XmlElement item in items)
            {
                XmlElement copy = add(wrapper, itemName, null);
                foreach (XmlAttribute attribute in item.Attributes)
                {
                    copy.SetAttributeNode((XmlAttribute)parent.OwnerDocument.ImportNode(attribute, true));
                }
                foreach (XmlNode child in item.ChildNodes)
                {
                    copy.AppendChild(parent.OwnerDocument.ImportNode(child, true));
                }
            }
            foreach (string name in following)
            {
                XmlElement next = parent[name, NameSpace];
                if (next != null)
                {
                    parent.AppendChild(next);
                }
            }
            return wrapper;
        }
    }
}
