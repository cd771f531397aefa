/*
 * Turns license XML and user-data XML into fixed-size string arrays whose slots the license
 * classes read by position. parseStandardLicense fills slots 1 to 10 from the license element's id
 * attribute, its child elements' attributes, the key text and the included feature IDs, and leaves
 * every other slot as an empty string. parseStandardUserData fills slot 0 with the data type and
 * slot 1 with the server code. Missing elements or attributes become empty strings through
 * extract_attribute rather than errors.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public abstract class CLicenseXMLParser : LicenseXMLParser
    {
        protected string[] parseStandardLicense(string xmlLicense)
        {
            // Sixteen slots, all empty strings, so a missing value reads as empty rather than null
            // when a license checks it.
            string[] list = new string[16];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = "";

            }
            // Empty input and the literal "License.Null" both yield the all-empty array without
            // any parsing.
            if (!(string.IsNullOrEmpty(xmlLicense) || string.Equals(xmlLicense, "License.Null")))
            {

                 
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // during LoadXml, which throws XmlException on malformed text.
                doc.XmlResolver = null;
                doc.LoadXml(xmlLicense);

                // The indexer returns the first child element named license, here the document
                // element, or null.
                XmlElement license_node = doc["license"];

                string license_id = (license_node != null && license_node.Attributes != null && license_node.Attributes["id"] != null) ? license_node.Attributes["id"].Value : "";
                list[1] = license_id;

                XmlElement connection_node = license_node["connection"];
                string connection_id = (connection_node != null && connection_node.Attributes != null && connection_node.Attributes["id"] != null )? connection_node.Attributes["id"].Value : "";
                list[2] = connection_id;
                
                XmlElement user_node = license_node["user"];
                string user_id = (user_node != null && user_node.Attributes != null && user_node.Attributes["id"] != null) ? user_node.Attributes["id"].Value : "";
                list[4] = user_id;

                XmlElement host_node = license_node["host"];
                string host_id = extract_attribute("id", host_node);
                list[5] = host_id;

                XmlElement feature_node = license_node["feature"];
                string feature_id = extract_attribute("id", feature_node);
                list[3] = feature_id;

                XmlElement start_node = license_node["start"];
                list[6] = extract_attribute("value", start_node);

                XmlElement expiry_node = license_node["expiry"];
                list[7] = extract_attribute("value", expiry_node);

                XmlElement timeout_node = license_node["timeout"];
                list[8] = extract_attribute("value", timeout_node);

                XmlElement key_node = license_node["key"];

                if (key_node != null)
                {
                    // The first child holds the key text, whether written as a CDATA section, as
                    // ToXMLString does, or as plain text.
                    XmlNode key = key_node.FirstChild;
                    if (key != null)
                        list[10] = key.Value;

                }

                XmlElement features_node = license_node["included_features"];
                if (features_node != null)
                {
                    // Every child node contributes, including text or comment nodes, which have no
                    // id attribute and so add only a separator.
                    XmlNodeList features = features_node.ChildNodes;
                    if (features != null)
                    {
                        string ids = "";
                        for (int i = 0; i < features.Count; i++)
                        {
                            XmlNode node = features[i];
                            // Each ID is followed by ';', so features a and b give "a;b;", the
                            // form ELMLicense.setIncludedFeatures splits.
                            ids = ids + extract_attribute("id", node);
                            ids = ids + ";";
                        }
                        list[9] = ids;
                    }
                }
            }
            return list;
        }

        protected string[] parseStandardUserData(string xmlUserData)
        {

            // Only slot 0 starts as an empty string; the other slots, including slot 1 when there
            // is no server_code text, stay null.
            string[] array = new string[16];
            array[0] = "";
            if (!string.IsNullOrEmpty(xmlUserData))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlUserData);

                XmlElement data_node = doc["data"];
                string type = (data_node != null && data_node.Attributes != null && data_node.Attributes["type"] != null) ? data_node.Attributes["type"].Value : "";

                array[0] = type;
                XmlElement code_node = data_node["server_code"];
                if (code_node != null)
                {
                    XmlNode code = code_node.FirstChild;
                    if (code != null)
                        array[1] = code.Value;

                }
            }
            return array;
        }

        /// <summary>
        /// Returns the named attribute's value, or an empty string when the node, its attribute
        /// collection or the attribute is absent.
        /// </summary>
        protected string extract_attribute(string name, System.Xml.XmlNode node)
        {

            string value = "";
            if (node != null)
            {
                XmlAttributeCollection collection = node.Attributes;
                if (collection != null)
                {
                    XmlAttribute attr = collection[name];
                    if (attr != null)
                        value = attr.Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Same lookup for elements; overload resolution picks this one for XmlElement arguments
        /// and the XmlNode one for the child nodes in the features loop.
        /// </summary>
        protected string extract_attribute(string name, System.Xml.XmlElement element)
        {
            string value = "";
            if (element != null)
            {
                 XmlAttributeCollection collection = element.Attributes;
                 if (collection != null)
                 {
                     XmlAttribute attr = collection[name];
                     if (attr != null)
                     {
                         value = attr.Value;
                     }
                 }
            }
            return value;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                try
                {
                  
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
