/*
 * Exercises licensing and authorisation. A fresh OBRegistrationManager is built for each
 * registration test. Validating a key fails with a not-registered message and an error code
 * collected from the wrapper's ErrorEvent. Without a licence the edition is Standard, with product
 * id 0, an empty licence key and no expiry date. Role permissions set up in an InformationManager
 * tree are resolved for a user SID, and an entry under DeniedPermissions overrides the same
 * allowed entry. Medical device log-on accepts only the stored password and grants no security
 * level.
 */
using System.Collections.Generic;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.GalleRo;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.Galmevia.Registration;
using MELTAZA.Registration;
using Xunit;

namespace DataStation6.Tests
{
    [Collection("InformationManager")]
    public class RegistrationTests
    {
        static OBRegistrationManager Manager()
        {
            // Editions is a comma-separated list of edition numbers.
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
            // The handler must be attached before validation, or the error code raised during it
            // is missed.
            manager.RegistrationWrapper.ErrorEvent += (s, e) => codes.Add(e.ErrCode);

            Assert.False(manager.ValidateRegistration("ABCD-EFGH-IJKL-MNOP", "12345678-ABCDEFGH"));
            Assert.Contains("This product version (6.0) has not yet been registered.", manager.Messages);
            // The hex constant is a uint above int.MaxValue; unchecked turns it into the negative
            // int, which widens to the long stored in codes.
            Assert.Contains(unchecked((int)0x80100216), codes);
        }

        [Fact]
        public void MissingLicenceRunsAsStandardEditionWithNoCodes()
        {
            // ValidSoftwareEdition is static state read while the program runs, so this reflects
            // the machine having no licence.
            Assert.Equal(SoftwareEdition.Standard, SynoRa.ValidSoftwareEdition);
            var manager = Manager();
            Assert.Equal(0, manager.DefineProductId());
            // The empty key shows no licence key is stored for the production id.
            Assert.Equal("", manager.LoadLicenceKey((int)DSProductID.productionID));
            // the start's expiry check (DataStationNavigation.CloseDsWhenProductionVersionHasExpired): no licence, no expiry date
            Assert.False(SynoRa.HasExpiryDate());
            Assert.Equal(eLicenseCheckResult.eLcrFailed4AnyReason, new WOBR6RUNT(false).DoCheckLicense());
        }

        [Fact]
        public void UserIsRefusedWhatTheirRoleDenies()
        {
            var im = InformationManager.GetNewInstance();
            var site = im.AddItem(null, "Site", "Site");
            im.SiteRootItem = site;
            var settings = im.AddItem(site, "SiteSettings", "SiteLocalisationSettings");
            var role = im.AddItem(settings, "Nurse", "Role");
            var allowed = im.AddItem(role, "Permissions", "Permissions");
            allowed.SetValue("CreateCompany", true);
            allowed.SetValue("AllowModifyClosedJobs_All", true);
            // The same permission is both allowed and denied; the assert below shows the denial
            // wins.
            im.AddItem(role, "DeniedPermissions", "Permissions").SetValue("AllowModifyClosedJobs_All", true);
            var user = im.AddItem(im.AddItem(settings, "Users", "Users"), "S-1-5-21-1001", "User");
            user.SetValue("UserName", "nurse");
            // The user is linked to the role through the role's Guid stored under "Role1".
            im.AddItem(user, "Roles", "Roles").SetValue("Role1", role.Guid);

            IOBAuth auth = AuthTools.InitialiseAuthorisationsForSID("S-1-5-21-1001", im);

            Assert.Equal("nurse", auth.User.UserName);
            Assert.Contains("Nurse", auth.User.Roles);
            Assert.True(auth.IsAuthorisedTo("CreateCompany"));
            Assert.False(auth.IsAuthorisedTo("AllowModifyClosedJobs_All"));
            // A permission set nowhere reads as false through the indexer.
            Assert.False(auth["DeleteCompany"]);
        }

        [Fact]
        public void MedicalDeviceLogOnRefusesAWrongPassword()
        {
            var im = InformationManager.GetNewInstance();
            im.SiteRootItem = im.AddItem(null, "Site", "Site");
            im.AddItem(im.SiteRootItem, "SiteSettings", "SiteLocalisationSettings");
            var logon = new MedicalDeviceLoginManager(im, "AB12");
            logon.AddUser("MyolinoSoft", "AB12", "alice", "1234567", "personal1");

            // A wrong password for a known user is Invalid, not an unknown-user result.
            Assert.Equal(PasswordCheckResult.Invalid, logon.CheckPassword("MyolinoSoft", "AB12", "alice", "personal2"));
            Assert.Equal(PasswordCheckResult.Valid, logon.CheckPassword("MyolinoSoft", "AB12", "alice", "personal1"));
            // no Unlock-PIN is confirmed here, so even a known user gets no security level
            Assert.Equal(0xFF, logon.SecurityLevel);
        }
    }
}
