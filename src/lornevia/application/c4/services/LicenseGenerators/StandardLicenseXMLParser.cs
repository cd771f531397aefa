/*
 * Default parser that each CLicenseGenerator gets on creation. parseLicense and parseUserData
 * delegate directly to the shared routines in CLicenseXMLParser, which return sixteen-slot arrays.
 * It holds no state of its own, so disposing it only runs the base chain.
 */
using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed class StandardLicenseXMLParser : CLicenseXMLParser
    {

        public override string[] parseLicense(string xmlLicense)
        {
            return parseStandardLicense(xmlLicense);
        }

        public override string[] parseUserData(string xmlUserData)
        {
            return parseStandardUserData(xmlUserData);
        }

        public StandardLicenseXMLParser()
        {
           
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
