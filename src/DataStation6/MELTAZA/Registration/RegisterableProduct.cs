using System.Collections.Generic;

namespace MELTAZA.Registration
{
    /// <summary>
    /// One product the registration dialog offers, with the settings its registration control needs.
    /// </summary>
    public class RegisterableProduct
    {
        /// <summary>
        /// The home company's details, shared by every product; keys are RegistrationDetails property names.
        /// </summary>
        public static Dictionary<string, string> CompanyDetails { get; set; }

        public string ApplicationCode { get; set; }
        public string ApplicationName { get; set; }
        public string RegisteredApplication { get; set; }
        public string ProgramVersion { get; set; }
        public string ProductCodeVersion { get; set; }
        public string ProductCode { get; set; }
        public string Editions { get; set; }
        public int Edition { get; set; }
    }
}
