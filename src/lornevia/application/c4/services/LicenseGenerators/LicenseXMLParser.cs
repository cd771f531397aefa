/*
 * Base type for parsers that turn license XML and user-data XML into positional string arrays,
 * which the generators read slot by slot; subclasses release their state through Dispose(bool).
 */
using System;
using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public abstract class LicenseXMLParser : IDisposable
    {
        public abstract string[] parseLicense(string xmlLicense);

        public abstract string[] parseUserData(string xmlUserData);

        public LicenseXMLParser()
        {
           
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
