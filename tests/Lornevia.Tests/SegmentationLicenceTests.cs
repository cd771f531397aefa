using Lornevia.Segmentation.Framework;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The licence check of part 034 (Lornevia.Segmentation.Framework.TalvetroLicense) over the IAGLicense licence
    /// manager, whose stand-in refuses every request.
    /// </summary>
    public class SegmentationLicenceTests
    {
        [Fact]
        public void FdmLicenceIsRefused()
        {
            // As fDM's ADCGenerator and fDMCalculator ask for it.
            TalvetroLicense license = new TalvetroLicense("Software\\Talvetro\\fDM", "fdm.base");
            Assert.False(license.IsAcquired);
            Assert.False(license.IsAcquired);
            license.Release();
        }
    }
}
