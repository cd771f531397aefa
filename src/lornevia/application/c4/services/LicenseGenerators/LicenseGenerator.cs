/*
 * Base type for license generators: callers create licenses from XML, from a prepared data array,
 * with a key made from commands, or by copying another license, and they parse user-data XML.
 * Dispose follows the standard pattern, and subclasses release their state in Dispose(bool).
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public abstract class LicenseGenerator : IDisposable
    {
        public abstract ILicense generate(string xmlString);

        public abstract ILicense generate(string[] data, string[] commands);

        public abstract ILicense generate(string[] data);

        public abstract ILicense duplicateLicense(ILicense license, string newId, string connectId);

        public abstract string[] parseUserData(string xmlUserData);

        public LicenseGenerator()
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
