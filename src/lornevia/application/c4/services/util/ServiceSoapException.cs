using System;
using System.Xml;
using java.lang;
using java.io;
using com.ms.vjsharp.lang;
using System.Web.Services.Protocols;

namespace lornevia.application.c4.services.util
{

    /// <summary> This class defines the transfer method between <link>ServiceException</link> and 
    /// <link>SoapException</link>.
    /// For more information look into description for classes <link>ServiceException</link> and 
    /// <link>SoapException</link>.
    /// 
    /// </summary>
    public class ServiceSoapException
    {
        public static System.Web.Services.Protocols.SoapException createSoapException(System.String uri, System.String webServiceNamespace,
                                                     System.String errorMessage, System.String errorFaultCode, System.String errorAdditionalMessage, bool serverSideException)
        {

            XmlDocument doc = new XmlDocument();

            // get namespace and prepares childs
            XmlNode serviceError = doc.CreateNode(XmlNodeType.Element, System.Web.Services.Protocols.SoapException.DetailElementName.Name, System.Web.Services.Protocols.SoapException.DetailElementName.Namespace);

            // The element names here must match the ones getServiceExceptionFromSoapException
            // looks up; renaming one side breaks the round trip.
            XmlNode customNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "ServiceError", webServiceNamespace);
            XmlNode errorCode = doc.CreateNode(System.Xml.XmlNodeType.Element, "ErrorFaultCode", webServiceNamespace);
            errorCode.InnerText = errorFaultCode;
            XmlNode message = doc.CreateNode(System.Xml.XmlNodeType.Element, "ErrorMessage", webServiceNamespace);
            message.InnerText = errorMessage;
            XmlNode additionalMessage = doc.CreateNode(System.Xml.XmlNodeType.Element, "ErrorAdditionalMessage", webServiceNamespace);
            additionalMessage.InnerText = errorAdditionalMessage;

            // create child element hierarchy
            customNode.AppendChild(errorCode);
            customNode.AppendChild(message);
            customNode.AppendChild(additionalMessage);

            serviceError.AppendChild(customNode);

            // Picks the SOAP fault code: server fault when serverSideException is true, client
            // fault otherwise.
            XmlQualifiedName serviceErrorType = serverSideException 
                ? SoapException.ServerFaultCode
                : SoapException.ClientFaultCode;

            SoapException excp = new System.Web.Services.Protocols.SoapException(errorMessage, serviceErrorType, uri, serviceError);

            return excp;
        }

        /// <summary> Selects the value of specified tag</summary>
        /// <param name="parent">parent element to start looking 
        /// from
        /// </param>
        /// <param name="ns">the namespace element
        /// </param>
        /// <param name="tag">which tag's value to extract
        /// 
        /// </param>
        /// <returns> the value of specified tag selected
        /// from the parent
        /// </returns>
        private static System.String getValue(System.Xml.XmlNode parent, System.Xml.XmlNamespaceManager ns, System.String tag)
        {
            System.String val = "";
            // The namespace manager must map the "local" prefix used in tag, otherwise the XPath
            // query fails.
            XmlNode node = parent.SelectSingleNode(tag, ns);
            if (node != null && node.InnerText != null)
                val = node.InnerText;
            return val;
        }


        /// <summary> 
        /// Extracts the <link>ServiceException</link> from the given <link>SOAPException</link>.<p>
        /// Does not throw any exceptions. If the object to extract is not a <link>ServiceException</link>
        /// a generic ServiceException describing it is returned.
        /// </summary>
        /// <param name="e">exception to be parsed
        /// </param>
        /// <returns> the service exception retrieved from the exception chain
        /// 
        /// </returns>
        public static ServiceException getServiceExceptionFromSoapException(System.Object e)
        {
            ServiceException newEx = null;
            SoapException currentEx;
            
            // Walks the whole inner-exception chain; when several levels carry a ServiceError, the
            // deepest one is the one kept.
            for (System.Object current = e; current!=null; current=lornevia.application.core.utilities.ExceptionParser.inner(current)) {
                // two match the SOAPException type
                if(current is SoapException)
                {
                    currentEx = (SoapException)current;
                    
                    System.Xml.XmlNode exceptionDetail = currentEx.Detail;
                    // the specified detail
                    if (exceptionDetail != null && exceptionDetail.FirstChild is XmlElement)
                    {
                        // check if well formed exception
                        System.Xml.XmlNode soapException = exceptionDetail.FirstChild;
                        // Matches the qualified name, so a prefixed ServiceError element does not
                        // match.
                        if (soapException != null && soapException.Name.Equals("ServiceError"))
                        {
                            System.Xml.XmlNamespaceManager ns = new System.Xml.XmlNamespaceManager(soapException.OwnerDocument.NameTable);
                            // Takes the namespace from the element itself, so any service
                            // namespace is accepted.
                            ns.AddNamespace("local", soapException.NamespaceURI);
                            newEx = new ServiceException(getValue(soapException, ns, "child::local:ErrorMessage"), getValue(soapException, ns, "child::local:ErrorFaultCode"), new java.lang.Exception(getValue(soapException, ns, "child::local:ErrorAdditionalMessage")));
                        }
                    }
                }
            }//for

            // Fallback when no ServiceError was found: the message is the fixed "Non-Soap
            // Exception" and the original detail goes into the fault code.
            if (newEx == null)
            {
                // convert the exception to something better than nothing..
                if (e is Throwable)
                {
                    Throwable theExcp = (Throwable) e;
                    newEx = new ServiceException("Non-Soap Exception", theExcp.getMessage(), theExcp);
                }
                else
                    return new ServiceException("Non-Soap Exception", e.ToString(), null);
            }

            return newEx;
        }

        /// <summary> 
        /// Creates a <link>SOAPException</link> containing the exceptions info.<p>
        /// Does not throw any exceptions.</p>
        /// </summary>
        /// <param name="e">exception to be sent through SOAP
        /// 
        /// </param>
        /// <returns> SOAP exception containing the transfered exception in it
        /// </returns>
        public static System.Web.Services.Protocols.SoapException getSoapExceptionFromServiceException(System.String uri, System.String namespc, System.Exception e)
        {

            System.String faultErr = "InternalException";
            System.String faultCode = "";
            // Throws when e is null. A plain exception keeps its full ToString text as the
            // additional message.
            System.String additionalMessage = e.ToString();

            if (e is ServiceException)
            {
                ServiceException axisEx = (ServiceException) e;

                faultErr = e.Message;
                faultCode = axisEx.getFaultCode();
                // Only the message of the inner exception crosses the wire, which is the form
                // rebuilt on the receiving side.
                additionalMessage = axisEx.getInternalException().getMessage();
            }

            // Always sent as a server fault.
            return createSoapException(uri, namespc, faultErr, faultCode, additionalMessage, true);
        }
    } // END class ServiceSoapException
} // END namespace lornevia.application.c4.services.util
