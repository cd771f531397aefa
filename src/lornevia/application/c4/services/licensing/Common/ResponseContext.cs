using System;

namespace lornevia.application.c4.services.licensing.Common
{
    /**
     * Holder and converter for responses sent to clients making requests on this service.
     */
    public class ResponseContext : Object
    {
        private String connectID;
        private String operation;
        private String result;

        /// <summary>
        /// The leading spaces before each element are part of the output.
        /// </summary>
        private const string xmlFormat =
            "<response>" +
            " <id>{0}</id>" +
            " <op>{1}</op>" +
            " <result>{2}</result>" +
            " </response>";


        /**
         * Constructor. Defaults all settings to blank strings.
         */
        public ResponseContext()
        {
            // All fields are empty strings, so ToXMLString yields empty elements rather than the
            // text "null".
            connectID = "";
            operation = "";
            result = "";
        }


        /**
         * Constructor. Initializes all important elements in this structure.
         * 
         * @param id_in	A connecton ID.
         * @param operation_in	A requested operation.
         * @param result_in	An outcome.
         */
        public ResponseContext(String id_in,
            String operation_in,
            String result_in)
        {
            connectID = id_in;
            operation = operation_in;
            result = result_in;
        }


        public virtual String get_ConnectID()
        {
            return connectID;
        }

        public virtual void set_ConnectID(String id_in)
        {
            connectID = id_in;
        }

        public virtual String get_Operation()
        {
            return operation;
        }

        public virtual void set_Operation(String op_in)
        {
            operation = op_in;
        }

        public virtual String get_Result()
        {
            return result;
        }

        public virtual void set_Result(String result_in)
        {
            result = result_in;
        }


        /**
         * Creates a simple XML string that encapsulates the data for
         * a response.  Useful for transmitting data to a client.
         * 
         * @return	String containing data in the form of XML.
         */
        public virtual String ToXMLString()
        {
            // Values are inserted unescaped, so a result containing markup becomes child elements
            // of <result>.
            string returnVal = string.Format(xmlFormat, connectID, operation, result);

            return returnVal;
        }

        // ---------------------------------------------------------------------
        // From Java Object base
        // 
        public override string ToString()
        {
            return GetType().FullName + "@" + GetHashCode().ToString("x");
        }

        public virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
