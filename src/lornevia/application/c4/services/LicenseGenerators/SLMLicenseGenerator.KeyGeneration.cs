using System;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed partial class SLMLicenseGenerator
    {
        /// <summary>
        /// Makes no key: SLM licence key generation is refused here, so no licence is issued.
        /// </summary>
        protected sealed override string generateKey(string[] data)
        {
            throw new Exception("SLM licence key generation refused");
        }
    }
}
