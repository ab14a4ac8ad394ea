using System.Collections.Generic;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.Galmevia.Registration;
using MELTAZA.Registration;
using Xunit;

namespace DataStation6.Tests
{
    public class RegistrationTests
    {
        static OBRegistrationManager Manager()
        {
            return new OBRegistrationManager
            {
                ApplicationCode = "DataStation", ApplicationName = "Data Station", ProgramVersion = "6.0",
                ProductCodeVersion = "6.0", Editions = "20,21,22"
            };
        }

        [Fact]
        public void RegistrationCheckReachesLicenceRuntimeAndReportsNotRegistered()
        {
            var manager = Manager();
            var codes = new List<long>();
            manager.RegistrationWrapper.ErrorEvent += (s, e) => codes.Add(e.ErrCode);

            Assert.False(manager.ValidateRegistration("ABCD-EFGH-IJKL-MNOP", "12345678-ABCDEFGH"));
            Assert.Contains("This product version (6.0) has not yet been registered.", manager.Messages);
            Assert.Contains(unchecked((int)0x80100216), codes);
        }

        [Fact]
        public void MissingLicenceRunsAsStandardEditionWithNoCodes()
        {
            Assert.Equal(SoftwareEdition.Standard, SynoRa.ValidSoftwareEdition);
            var manager = Manager();
            Assert.Equal(0, manager.DefineProductId());
            Assert.Equal("", manager.LoadLicenceKey((int)DSProductID.productionID));
            var ex = Assert.Throws<OBRegistrationProductNotRegisteredException>(() => SynoRa.ExpiryDate());
            Assert.Contains("not registered", ex.Message);
            Assert.Equal(eLicenseCheckResult.eLcrFailed4AnyReason, new WOBR6RUNT(false).DoCheckLicense());
            Assert.Equal(eLicenseCheckResult.eLcrFailed4AnyReason, new WOBR6RUNT64(false).DoCheckLicense());
        }

        [Fact]
        public void UserIsRefusedWhatARoleDenies()
        {
            var user = new OBUser("S-1-5-21-1001") { UserName = "nurse" };
            IOBAuth auth = new OBAuth(new OBAuthInitialiser
            {
                User = user,
                AllowedPermissions = new HashSet<string> { "CreateCompany", "AllowModifyClosedJobs_All" },
                DeniedPermissions = new HashSet<string> { "AllowModifyClosedJobs_All" }
            });

            Assert.True(auth.IsAuthorisedTo("CreateCompany"));
            Assert.False(auth.IsAuthorisedTo("AllowModifyClosedJobs_All"));
            Assert.False(auth["DeleteCompany"]);
            Assert.False(new OBAuth(null).IsAuthorisedTo("CreateCompany"));
        }
    }
}
