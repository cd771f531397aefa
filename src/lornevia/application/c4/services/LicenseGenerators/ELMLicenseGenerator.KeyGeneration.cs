using System;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed partial class ELMLicenseGenerator
    {
        /// <summary>
        /// Makes no key: ELM licence key generation is refused here, so no licence is issued.
        /// </summary>
        protected sealed override string generateKey(string[] data)
        {
            throw new Exception("ELM licence key generation refused");
        }
    }
}
