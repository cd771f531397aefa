using System;
using System.Xml;

namespace lornevia.application.c4.services.licensing.Common
{
    public sealed partial class LicenseFactory
    {
        /**
         * Reads the license type from license XML (the type before the first dot of the
         * license id, e.g. "ELM.42") or from user data XML (the type attribute of
         * &lt;data&gt;).
         * 
         * @param xmlString	XML license or user data.
         * @return	The type; empty when the string holds none ("License.Null" among them).
         * @throws Exception
         */
        private String selectType(String xmlString)
        {
            String type = "";

            if (String.IsNullOrEmpty(xmlString) || xmlString.Equals(LicenseGenerators.ILicense.LICENSE_NULL))
                return type;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlString);

            XmlElement root = doc.DocumentElement;
            if (root.Name.Equals("data"))
                type = extract_attribute("type", root);
            else if (root.Name.Equals("license"))
            {
                String id = extract_attribute("id", root);
                int index = id.IndexOf('.');
                if (index > 0)
                    type = id.Substring(0, index);
            }

            return type;
        }
    }
}
