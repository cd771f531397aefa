using System;
using System.Xml;

namespace lornevia.application.c4.services.licensing.Common
{
    /**
     * Maintains connection and security information for uniquely identifiying
     * a holder of a license.  This class is used for XML operations by the service.
     */
    public class ConnectContext : Object
    {
        /**
         * Simple XML holder format for connection info.
         */
        private const string XML_FORMAT =
                "<connect_context>" +
                "<id>{0}</id>" +
                "<userid>{1}</userid>" +
                "<hostid>{2}</hostid>" +
                "<secureToken><![CDATA[{3}]]></secureToken>" +
                "</connect_context>";

        /**
         * Unique ID associated with the holder of a feature license.
         */
        private String connectId;

        /**
         * Simple security token.  Not sufficient for actual licensing.
         */
        private String securityToken;

        /**
         * ID of the user requesting license features.
         */
        private String userId;

        /**
         * ID of the host of the requesting machine.
         */
        private String hostId;

        /**
         * Constructor.
         * 
         * @param id_in	An ID that is unique for a holder of a feature license.
         * @param token_in	Simple security data.
         */
        public ConnectContext(String id_in, String token_in)
        {
            // Only the connection ID and token are set here. User and host stay empty strings
            // until setUserHostID is called.
            connectId = id_in;
            userId = "";
            hostId = "";
            securityToken = token_in;
            return;
        }


        /**
         * Constructor for specifying IDs not obtained from the system.
         * 
         * @param id_in	An ID that is unique for a holder of a feature license.
         * @param userid_in	User ID.
         * @param hostid_in	Host machine ID.
         * @param token_in	A string for non-critical security.
         */
        public ConnectContext(String id_in,
            String userid_in,
            String hostid_in,
            String token_in)
        {
            connectId = id_in;
            userId = userid_in;
            hostId = hostid_in;
            securityToken = token_in;
            return;
        }

        public String getID()
        {
            return connectId;
        }

        public String getSecurityToken()
        {
            return securityToken;
        }

        public virtual void setUserHostID(String userid_in, String hostid_in)
        {
            userId = userid_in;
            hostId = hostid_in;
        }

        public String getUserID()
        {
            return userId;
        }

        public String getHostID()
        {
            return hostId;
        }


        /**
         * Creates an XML representation of this connection context.
         * 
         * @return	XML as a string object.
         */
        public virtual String ToXMLString()
        {
            // The order of the arguments must match the {0}..{3} placeholders in XML_FORMAT.
            // FromXMLString reads the elements back by name.
            Object[] args = new Object[4];
            args[0] = connectId;
            args[1] = userId;
            args[2] = hostId;
            args[3] = securityToken;

            // Values are inserted as given, with no escaping. The token sits inside a CDATA
            // section, so it is returned as its literal text.
            String xmlString = String.Format(XML_FORMAT, args);
            return xmlString;
        }


        /**
         * Creates a connection context from its corresponding XML format.
         * 
         * @param xmlString	XML string that encapsulates important
         * feature information.
         * @return	A new feature encapsulating the requested information.
         * @throws	Exception	Thrown for any type of parsing error.
         */
        public static ConnectContext FromXMLString(String xmlString)
        {
            ConnectContext context = null;

            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml fetches no external DTDs or entities while parsing.
            doc.XmlResolver = null;

            try
            {
                doc.LoadXml(xmlString);

                // The element indexer returns null when an element is absent. The member access
                // that follows then throws and is handled by the catch below.
                XmlElement root = doc["connect_context"];

                XmlElement id_elm = root["id"];
                String id_str = id_elm.InnerText;

                XmlElement userid_elem = root["userid"];
                String userid_str = userid_elem.InnerText;

                XmlElement hostid_elem = root["hostid"];
                String hostid_str = hostid_elem.InnerText;

                XmlElement tok_elm = root["secureToken"];
                // The token is read from the first child node, which is the CDATA section written
                // by ToXMLString. An empty secureToken element has no child, and reading it
                // throws.
                XmlNode cdata = tok_elm.FirstChild;

                String token_str = cdata.Value;

                // Basic context info is loaded
                context = new ConnectContext(id_str,
                    userid_str,
                    hostid_str,
                    token_str);
            }
            catch (Exception e)
            {
                // This rethrows as a plain Exception carrying only the message. The original
                // exception type and stack trace are not kept.
                throw new Exception(e.Message);
            }

            return context;
        }


        // ----------------------------------------
        // From Java Object base
        // 
        public override string ToString()
        {
            // Follows the Java Object.toString form: full type name, "@", then the hash code in
            // hex.
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }

        public virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
