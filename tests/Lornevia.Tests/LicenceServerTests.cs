using System;
using Xunit;
using Feature = lornevia.application.c4.services.licensing.Common.Feature;
using FeatureSet = lornevia.application.c4.services.licensing.Data.FeatureSet;
using ILicense = lornevia.application.c4.services.LicenseGenerators.ILicense;
using LicenseFactory = lornevia.application.c4.services.licensing.Common.LicenseFactory;

namespace Lornevia.Tests
{
    /// <summary>
    /// The licence server's side (parts 009, 010, 011): its feature catalogue, read through the licence manager, and its
    /// licence factory, whose key generation refuses. Nothing in the tree calls the licence server (no c4 LicenseService
    /// forwards to it), so these start at its own classes.
    /// </summary>
    public class LicenceServerTests
    {
        [Fact]
        public void LicenceRequestIsRefusedAndNoKeyIsMade()
        {
            // The catalogue keeps only the features whose keys the licence manager accepts: none.
            FeatureSet catalogue = new FeatureSet();
            catalogue.loadXML("<license_set><feature_set><feature name=\"viewer\" version=\"1.0\"><key>0123-4567-89AB</key></feature></feature_set></license_set>");
            Assert.Empty(catalogue.getFeatures());

            // Just behind that check: a feature with a free seat, asked for with the user data a product sends.
            Feature feature = new Feature("viewer", "1.0", DateTime.Now.AddDays(1), 1);
            string[] userData = LicenseFactory.instance().parseXMLUserData("<data type=\"ELM\"><server_code><![CDATA[none]]></server_code></data>");
            Assert.Equal(new[] { "ELM", "none" }, new[] { userData[0], userData[1] });
            string[] args = { "connect-1", "1", "user", "host", ILicense.DEFAULT_TIMEOUT };
            Assert.ThrowsAny<Exception>(() => LicenseFactory.instance().createLicense(feature, args, userData));

            // The refusal the product gets back ("License.Null") licenses nothing.
            ILicense refused = LicenseFactory.instance().createLicense(ILicense.LICENSE_NULL);
            Assert.False(refused.isValid());
            Assert.False(refused.isLicensed("viewer 1.0"));
        }

        [Fact]
        public void LicenceXmlIsReadByTheGeneratorOfItsType()
        {
            string xml = "<license id = \"SLM.7\"><connection id = \"connect-1\" /><user id = \"user\" /><host id = \"host\" />" +
                "<feature id = \"viewer 1.0\" /><start value = \"1 Jan 2020 00:00:00 GMT\" /><expiry value = \"1 Jan 2020 01:00:00 GMT\" />" +
                "<timeout value = \"3600\" /></license>";
            ILicense license = LicenseFactory.instance().createLicense(xml);
            Assert.Equal("SLM", license.getType());
            Assert.Equal("viewer 1.0", license.getFeatureID());
            Assert.False(license.isValid());
        }
    }
}
