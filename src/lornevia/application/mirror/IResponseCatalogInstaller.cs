using System;

using lornevia.util;
using lornevia.xml.xpath;
using lornevia.application.plugin.installer;

namespace lornevia.application.mirror
{
    public class IResponseCatalogInstaller : CatalogInstaller
    {
        private static IResponseCatalogInstaller instance = new IResponseCatalogInstaller();

        public IResponseCatalogInstaller()
            : base()
        {
        }

        public new static IResponseCatalogInstaller getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Sets the text of the child element nodeName, creating the element or its text node if
        /// either is absent, so calling it again overwrites the value rather than appending.
        /// </summary>
        private void setTextValue(XPath.Element informationElement, String nodeName, String nodeValue)
        {
            XPath.Element elem = (XPath.Element)CatalogInstaller.getNode(informationElement, java.lang.Class.FromType(typeof(XPath.Element)), nodeName);

            if (elem == null)
            {
                elem = new XPath.Element(nodeName);
                informationElement.add(elem);
            }

            XPath.Text t = (XPath.Text)CatalogInstaller.getNode(elem, java.lang.Class.FromType(typeof(XPath.Text)), null);

            if (t == null)
            {
                t = new XPath.Text("");
                elem.add(t);
            }

            t.value(nodeValue);
        }

        /// <summary>
        /// Check if the default catalog should be excluded from installation.
        /// 
        /// Reads the preference 'Install_EXCLUDE_CATALOG'.
        /// The value must be equalsIgnoreCase with 'true'.
        /// </summary>
        /// <returns>
        /// Returns 'false' unless the preference is set to true
        /// </returns>
        public override bool excludeCatalog()
        {
            // An unset preference falls back to "", which yields false; only a case-insensitive
            // "true" excludes the catalog.
            return Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.Root)), "Install_" + "EXCLUDE_CATALOG", "").Equals("true", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
