/*
 * Declares the licence-registration object that SynoRa.InitWrapper creates, picking one of two
 * implementations by process bitness. Callers first set Version, PCversion, ApplicationCode,
 * ApplicationName and Editions. They then read CurrentEdition, write it back into ProductID and
 * call DoCheckLicense or DoValidateRegistration before reading ExpiryData, ExpiryDate or the ud*
 * fields.
 */
using System;
using MELTAZA.Galmevia.Registration;

namespace MELTAZA.ELNOREN.Applications
{
   [System.Runtime.InteropServices.ComVisibleAttribute(true)]
   public interface IWOBR6RUNT
   {
      event EventHandler<Wobr6runtEventArgs> ErrorEvent;
      String AL_AppName(int nProductID);
      String AL_ExpiryDate(int nProductID);
      int AL_ExpiryFlags(int nProductID);
      int AL_GetCount { get; }
      bool AL_IsCurrentEdition(int nProductID);
      int AL_ProductID(int nZbIndex);
      String AL_UserCode(int nProductID);
      bool AL_VoluntaryReg(int nProductID);
      int ALVH_GetCount(int nProductID);
      String ALVH_GetLicenseKey(int nProductID, int nZbInd);
      String ALVH_GetLicenseKeyEx(int nProductID, String strVersion);
      String ALVH_GetProductCode(int nProductID, int nZbInd);
      String ALVH_GetProductCodeEx(int nProductID, String strVersion);
      String ALVH_GetVersion(int nProductID, int nZbInd);
      String ApplicationCode { set; get; }
      String ApplicationName { get; set; }
      /// <summary>
      /// SynoRa compares this value with DSProductID 20, 21 and 22; any other value maps to the
      /// Invalid edition, except in GetSiteLocalSoftwareEdition, where 62 maps to Standard.
      /// </summary>
      int CurrentEdition { get; }
      bool DLLloaded { get; }
      /// <summary>
      /// Only eLcrOK grants the Professional or Production edition; any other result makes SynoRa
      /// fall back to Standard.
      /// </summary>
      eLicenseCheckResult DoCheckLicense();
      bool DoPreviewRegistration();
      bool DoSendRegistration2Clipboard();
      bool DoSendRegistration2Printer();
      bool DoSendRegistrationByEmail();
      eRegValidationResult DoValidateRegistration(String strLicenseKey);
      /// <summary>
      /// Takes a comma-separated list of product IDs, for example "20,21,22" as built by the
      /// parameterless InitWrapper.
      /// </summary>
      String Editions { set; }
      String ErrorString(int lErrCode);
      /// <summary>
      /// Production needs both this flag and an OK licence check.
      /// </summary>
      bool ExpiryData { get; }
      DateTime ExpiryDate { get; }
      eOBexpiryFlag ExpiryFlag { get; }
      OBRegistrationException GetException(int errorCode);
      int GetProductIDfromPC(String strProductCode);
      String Language { set; }
      String LicenseKey { get; }
      String Path4RegistrationFiles { set; }
      String PCversion { set; }
      String ProductCode { get; }
      int ProductID { set; }
      bool SaveProductCode(String strProductCode);
      String SetPathAndLogFileName { set; }
      String TestInternalFunc(int lValue, String strValue);
      String udAddress { get; set; }
      String udAttention { get; set; }
      String udCity { get; set; }
      String udCompanyName { get; set; }
      String udCountryCode { get; set; }
      String udCustomerNo { get; set; }
      String udEMail { get; set; }
      String udFax { get; set; }
      String udGetUserDataValue(String strKey);
      void udSetUserDataValue(String strKey, String strValue);
      String udStateCounty { get; set; }
      String udTelephone { get; set; }
      String udZIP { get; set; }
      String UnfinishedRegistration { get; }
      String UserCode { get; }
      String Version { set; }
   }
}
