/*
 * Contract for a product object that supplies the mirror context, checks feature licences, exposes
 * busy state and names its port.
 */
using lornevia.core;
using _system = System;
namespace lornevia.application.mirror.imaging.utilities
{
    public interface IResponseProduct
    {
        lornevia.application.mirror.data.MirrorContext getMirrorContext();
        bool checkFeatureLicense(string feature);
        ApplicationBusy getApplicationBusy();
        public sealed class Ports
        {
            public const string PRODUCT = "#ProductPort";
        }
    }
}
