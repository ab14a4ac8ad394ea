using System.Collections.Generic;
using MELTAZA.ELNOREN.Applications;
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
        public void MissingLicenceKeepsStandardEditionAndShowsNothingRegistered()
        {
            Assert.Equal(SoftwareEdition.Standard, SynoRa.ValidSoftwareEdition);
            Assert.Throws<OBRegistrationProductNotRegisteredException>(() => SynoRa.InitWrapper().LicenseKey);
            Assert.Equal(eLicenseCheckResult.eLcrFailed4AnyReason, new WOBR6RUNT64(false).DoCheckLicense());
        }
    }
}
