using lornevia.application.plugin;
using lornevia.c4.services;
using lornevia.c4.utilities;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// A product's licence request through the c4 LicenseService. The hub offers no LicenseService (no
    /// client of the remote licence contract is in the tree), so the product's own ProductLicense serves it, over the
    /// licence manager, whose stand-in refuses.
    /// </summary>
    public class LicenceServiceTests
    {
        [Fact]
        public void LicenceRequestThroughTheLicenseServiceIsRefused()
        {
            PlugInProduct product = StartedProduct.Product;
            LicenseService service = Ui.Call(() => product.getLicenseService());
            Assert.IsType<ProductLicense>(service);
            string xml = Result.resolveAsString(service.requestLicense("ir.basic 1.0",
                "<data type=\"ELM\"><server_code><![CDATA[none]]></server_code></data>"));
            Assert.False(LicenseFactory.instance().createLicense(xml, "ELM").isLicensed("ir.basic 1.0"));

            // The caller takes the refused path: no key.
            Assert.Equal("", Ui.Call(() => product.getLicenseKey("ir.basic 1.0", "ELM")));
        }
    }
}
