/*
 * License generator that produces ELM licenses, so each generate and duplicate call on it yields
 * an ELMLicense and duplicateLicense prefixes the new ID with "ELM". Disposal only passes through
 * to the base, which drops the parser.
 */
using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed partial class ELMLicenseGenerator : CLicenseGenerator
    {
        public ELMLicenseGenerator()
        {
        }

        protected sealed override CLicense createLicense()
        {
            return new ELMLicense();
        }

        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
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
