/*
 * License generator that produces SLM licenses, so each generate and duplicate call on it yields
 * an SLMLicense and duplicateLicense prefixes the new ID with "SLM". Disposal passes straight
 * through to the base, which drops the parser.
 */
using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed partial class SLMLicenseGenerator : CLicenseGenerator
    {
        public SLMLicenseGenerator()
        {
        }

        protected sealed override CLicense createLicense()
        {
            return new SLMLicense();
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
    } // end class SLMLicenseGenerator
}
