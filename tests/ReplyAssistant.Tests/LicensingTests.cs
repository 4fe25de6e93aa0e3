using System;
using Licensing;
using rad.ReplyAssistant.Core;
using Xunit;

namespace ReplyAssistant.Tests
{
    // Nearly every licensing path reads the hidden string and constant tables, which are not in the
    // sources; these tests cover what the gate answers without them.
    public class LicensingTests
    {
        [Fact]
        public void WithoutTheHiddenResourcesTheGateStaysClosed()
        {
            Assert.False(LicenseManager2.IsResourcesVersionValid);
            Assert.True(LicenseManager2.ResourcesVersion < VersionInfo.OldestCompatibleNativeResourceVersion);
            Assert.True(LicenseManager2.IsTestLicensedDateExpired);
            Assert.Equal(0, LicenseManager2.TestLicensedRemainingDays);
        }

        [Fact]
        public void HiddenValuesAreRefusedNotInvented()
        {
            var error = Assert.ThrowsAny<Exception>(() => LicenseManager2.InitializeLicenseRequest());
            Assert.Contains("hidden", (error.InnerException ?? error).Message);
            Assert.ThrowsAny<InvalidOperationException>(() => ConstantTable.GetInt(1));
            Assert.False(LicenseManager2.IsResourcesVersionValid);
        }
    }
}
