using System;
using System.Reflection;
using rad.ReplyAssistant.Core;
using Xunit;

namespace ReplyAssistant.Tests
{
    // Nearly every licensing path reads the hidden string and constant tables, which are not in the
    // sources; these tests cover what the gate answers without them. LicenseManager2 is internal, and
    // Mono can't grant a friend assembly access to this core (its WPF assembly attributes don't load),
    // so it is read through reflection.
    public class LicensingTests
    {
        private static readonly Type LicenseManager = typeof(Constants).Assembly.GetType("Licensing.LicenseManager2", true);

        private static object Read(string name)
        {
            return LicenseManager.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        }

        [Fact]
        public void WithoutTheHiddenResourcesTheGateStaysClosed()
        {
            Assert.Equal(false, Read("IsResourcesVersionValid"));
            Assert.True((Version)Read("ResourcesVersion") < VersionInfo.OldestCompatibleNativeResourceVersion);
            Assert.Equal(true, Read("IsTestLicensedDateExpired"));
            Assert.Equal(0, Convert.ToInt32(Read("TestLicensedRemainingDays")));
        }

        [Fact]
        public void HiddenValuesAreRefusedNotInvented()
        {
            var request = LicenseManager.GetMethod("InitializeLicenseRequest", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var error = Assert.ThrowsAny<Exception>(() => request.Invoke(null, null));
            while (error.InnerException != null) error = error.InnerException;
            Assert.StartsWith("hidden", error.Message);
            Assert.Equal(false, Read("IsResourcesVersionValid"));
        }

        [Fact]
        public void AKeyEnteredInTheActivationWindowIsNotAccepted()
        {
            var flags = BindingFlags.Static | BindingFlags.NonPublic;
            var check = LicenseManager.GetMethod("CheckLicenseStatus", flags, null, new[] { typeof(string), typeof(string) }, null);
            Assert.Equal("NoLicense", check.Invoke(null, new object[] { "ABCD-EFGH-IJKL", "Eva Example" }).ToString());
            Assert.Equal(0, LicenseManager.GetMethod("VerifyToken", flags).Invoke(null, new object[] { "ABCD-EFGH-IJKL" }));
        }
    }
}
