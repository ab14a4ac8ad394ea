/*
 * Declares the contract of a registration and licensing component. It covers license checks,
 * registration validation, per-product lookups by product id or by index, sending registration
 * data to preview, clipboard, printer or e-mail, and read-write user data fields. Results come
 * back as the enumerations in the Galmevia registration namespace. Errors are raised through
 * ErrorEvent, and ErrorString and GetException give the text and exception for a numeric code.
 */
using System;

namespace MELTAZA.ELNOREN.Registration
{
        public interface IWOBR6RUNT
        {
            event EventHandler<MELTAZA.Galmevia.Registration.Wobr6runtEventArgs> ErrorEvent;  

            /// <summary>
            /// The ALVH_ methods take a product id plus either an index or a version string; each
            /// Ex variant takes the version in place of the index.
            /// </summary>
            int ALVH_GetCount(int nProductId);

            string ALVH_GetLicenseKey(int nProductId, int nZbInd);

            string ALVH_GetLicenseKeyEx(int nProductId, string strVersion);

            string ALVH_GetProductCode(int nProductId, int nZbInd);

            string ALVH_GetProductCodeEx(int nProductId, string strVersion);

            string ALVH_GetVersion(int nProductId, int nZbInd);

            int AL_GetCount { get; }

            string AL_AppName(int nProductId);

            string AL_ExpiryDate(int nProductId);

            int AL_ExpiryFlags(int nProductId);

            bool AL_IsCurrentEdition(int nProductId);

            /// <summary>
            /// Unlike the neighbouring AL_ methods, which take a product id, this one takes an
            /// index and returns a product id.
            /// </summary>
            int AL_ProductID(int nZbIndex);

            string AL_UserCode(int nProductId);

            bool AL_VoluntaryReg(int nProductId);

            string ApplicationCode { get; set; }
    
            string ApplicationName { get; set; }

            int CurrentEdition { get; }

            MELTAZA.Galmevia.Registration.eLicenseCheckResult DoCheckLicense();

            bool DoPreviewRegistration();

            bool DoSendRegistration2Clipboard();

            bool DoSendRegistration2Printer();

            bool DoSendRegistrationByEmail();

            MELTAZA.Galmevia.Registration.eRegValidationResult DoValidateRegistration(string strLicenseKey);

            bool DLLloaded { get; }

            /// <summary>
            /// Editions and the other set-only properties below (Language, PCversion,
            /// Path4RegistrationFiles, ProductID, SetPathAndLogFileName, Version) can be written
            /// but not read back through this interface.
            /// </summary>
            string Editions { set; }

            bool ExpiryData { get; }

            DateTime ExpiryDate { get; }

            MELTAZA.Galmevia.Registration.eOBexpiryFlag ExpiryFlag { get; }

            string ErrorString(int lErrCode);

            string Filename { get; }
    
            int GetProductIDfromPC(string strProductCode);

            MELTAZA.Galmevia.Registration.OBRegistrationException GetException(int errorCode);

            string Language { set; }

            string LicenseKey { get; }

            string PCversion { set; }

            string Path4RegistrationFiles { set; }

            string ProductCode { get; }

            int ProductID { set; }

            bool SaveProductCode(string strProductCode);

            string SetPathAndLogFileName { set; }

            string TestInternalFunc(int lValue, string strValue);

            string UnfinishedRegistration { get; }

            string UserCode { get; }

            string Version { set; }

            /// <summary>
            /// Besides the named ud properties, user data can be read and written by string key
            /// through this pair.
            /// </summary>
            string udGetUserDataValue(string strKey);

            void udSetUserDataValue(string strKey, string strValue);

            
            string udAddress { set; get; }
            string udAttention { set; get; }
            string udCity { set; get; }
            string udCompanyName { get; set; }
            string udCountryCode { get; set; }
            string udCustomerNo { get; set; }
            string udEMail { get; set; }
            string udFax { get; set; }
            string udStateCounty { get; set; }
            string udTelephone { get; set; }
            string udZIP { get; set; }
            
        }


}
