/*
 * Calls VerifyLicense with 101 and expects 4, the value this test names CCFLIC_NO_LIC.
 */
using Oblafen.Licensing.KeyDiag.KeyDiagInterop;
using Xunit;

namespace Oblafen.Tests
{
    public class InteropTests
    {
        [Fact]
        public void VerifyLicenseReturnsTheModulesRefusal()
        {
            const int CCFLIC_NO_LIC = 4;
            Assert.Equal(CCFLIC_NO_LIC, KeyDiagAccess.VerifyLicense(101));
        }
    }
}
