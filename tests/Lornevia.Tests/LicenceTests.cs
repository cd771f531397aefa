using System.IO;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The licence client of part 037 (lornevia.util.LicenseElm) over the ELM licence manager of ixtevio.dll, whose
    /// stand-in refuses every request.
    /// </summary>
    public class LicenceTests
    {
        private sealed class Collector : LicenseElm.Reporter
        {
            public readonly System.Collections.Generic.List<string> invalid = new System.Collections.Generic.List<string>();

            public void invalidKey(string key)
            {
                invalid.Add(key);
            }
        }

        [Fact]
        public void LicenceRequestIsRefusedAndTheKeyIsNotKept()
        {
            const string key = "0123-4567-89AB-CDEF";
            LicenseElm elm = LicenseElm.instance();
            int handle = elm.getLicenseFromKey(key);
            Assert.Equal(LicenseElm.InvalidHandle, handle);
            Assert.False(elm.getLicenseValid(handle));

            // The key import of the licence dialog keeps only the keys the manager accepts.
            string xml = Path.Combine(Path.GetTempPath(), "keys-" + System.Guid.NewGuid() + ".xml");
            Collector reporter = new Collector();
            int written = LicenseElm.writeKeysToXml(new[] { key }, new java.io.File(xml), reporter);
            Assert.Equal(0, written);
            Assert.Equal(new[] { key }, reporter.invalid);
            Assert.DoesNotContain(key, File.ReadAllText(xml));
        }
    }
}
