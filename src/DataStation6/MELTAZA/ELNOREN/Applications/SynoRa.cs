using MELTAZA.Galmevia.Registration;
using System;
using System.Reflection;

namespace MELTAZA.ELNOREN.Applications
{
    public class SynoRa
    {

        /// <summary>
        /// Type of information requested to retrieve from the licence key
        /// </summary>
        public enum LicenceInfoType
        {
            Address,
            UserName,
            City,
            CompanyName,
            CountryCode,
            CustomerNumber,
            Email,
            Fax,
            Phone,
            PostCode,
            StateCounty,
            ApplicationName,
            // The names the home screen (022) uses for the same information.
            Contact = UserName,
            Country = CountryCode,
            EMail = Email,
            Postcode = PostCode,
            ProductionName = CompanyName,
            ServiceNum = CustomerNumber,
            State = StateCounty,
            Telephone = Phone,
        }

        private static SoftwareEdition softwareEdition = SoftwareEdition.Standard;
        private static bool softwareEditionStandardOnly = false;

        /// <summary>
        /// Allows to set software to always be standard edition.
        /// </summary>
        /// <value>true or false.</value>
        public static bool StandardEditionOnly
        {
            get { return softwareEditionStandardOnly; }
            set { softwareEditionStandardOnly = value; }
        }


        /// <summary>
        /// Gets or sets the valid software edition for the currently running instance of software.
        /// </summary>
        public static SoftwareEdition ValidSoftwareEdition
        {
            get
            {
                // Every read resets the cached edition to Standard and, unless StandardEditionOnly
                // is set, queries the licence again, so a value assigned through the setter is
                // overwritten on the next read.
                softwareEdition = SoftwareEdition.Standard;
                if (softwareEditionStandardOnly == false) // if software not forced to be standard version only
                    softwareEdition = GetValidSoftwareEdition();
                return softwareEdition;
            }
            // The stored value is never returned by the getter; assigning here has no effect on
            // what callers read back.
            set { softwareEdition = value; }
        }

        /// <summary>
        /// Internal private function used by ValidSoftwareEdition to get the current running valid software edition.
        /// </summary>
        /// <returns>SoftwareEdition object representing the installed software edition.</returns>
        private static SoftwareEdition GetValidSoftwareEdition()
        {
            // Invalid is kept only when the key's current edition is none of the three Data
            // Station product IDs; a registration exception falls back to Standard instead.
            SoftwareEdition sEd = SoftwareEdition.Invalid;
            IWOBR6RUNT registrationWrapper;
            try
            {

                // A fresh wrapper is built on every call, so each read of ValidSoftwareEdition
                // pays for a full licence lookup.
                registrationWrapper = InitWrapper();

                int editionID = registrationWrapper.CurrentEdition;
                // ProductID and ApplicationName must be set before DoCheckLicense so the check
                // runs against the edition the key reports.
                registrationWrapper.ProductID = editionID;
                switch (editionID)
                {
                    case (int)DSProductID.standardID:
                        registrationWrapper.ApplicationName = "Data Station";
                        sEd = SoftwareEdition.Standard;
                        break;
                    case (int)DSProductID.professionalID:
                        registrationWrapper.ApplicationName = "Data Station PROF";
                        // A professional key that fails the licence check downgrades to Standard
                        // rather than Invalid, so the software keeps running.
                        if (registrationWrapper.DoCheckLicense() == eLicenseCheckResult.eLcrOK)
                        {
                            sEd = SoftwareEdition.Professional;
                        }
                        else
                        {
                            sEd = SoftwareEdition.Standard;
                        }
                        break;
                    case (int)DSProductID.productionID:
                        registrationWrapper.ApplicationName = "Data Station PROD";
                        // Production also needs the key to carry expiry data; a production key
                        // without it runs as Standard.
                        if (registrationWrapper.DoCheckLicense() == eLicenseCheckResult.eLcrOK && registrationWrapper.ExpiryData)
                        {
                            sEd = SoftwareEdition.Production;
                        }
                        else
                        {
                            sEd = SoftwareEdition.Standard;
                        }
                        break;
                    default:
                        sEd = SoftwareEdition.Invalid;
                        break;
                }
            }
            catch (OBRegistrationException)
            {
                // Any registration failure degrades to Standard so a broken or missing key never
                // stops the software; other exception types still propagate.
                sEd = SoftwareEdition.Standard;
            }
            registrationWrapper = null;
            return sEd;

        }


        #region public static functions


        /// <summary>
        /// Returns the version of the software that is currently running. Product version info is based on assembly file version.
        /// </summary>
        /// <returns></returns>
        public static string ProductVersion()
        {
            // Returned when there is no entry assembly, as when hosted from unmanaged code;
            // otherwise the entry assembly's version, e.g. "6.0.1234.0".
            string version = "6.0";
            Assembly ass = Assembly.GetEntryAssembly();
            if (ass != null)
            {
                AssemblyName an = Assembly.GetEntryAssembly().GetName();
                version = an.Version.ToString();
            }
            return version;
        }


        /// <summary>
        /// Retrieve a given piece of information out of a loaded and valid
        /// registration license key. Result is of type string, although in case
        /// of editions, returns an integer. 
        /// </summary>
        /// <param name="whichInfo">Info to retrieve</param>
        /// <returns>String version of the key information retrieved.</returns>
        public static string GetLicenceInfo(LicenceInfoType whichInfo, IWOBR6RUNT oWrapper)
        {

            // With no wrapper passed, a default Data Station wrapper is built; a caller's wrapper
            // is read as it stands, without setting ProductID or ApplicationName first.
            if (oWrapper == null) oWrapper = InitWrapper();

            // An enum value with no case here leaves this empty, so the method returns "" rather
            // than failing.
            string ret = "";

            switch (whichInfo)
            {
                case LicenceInfoType.Address:
                    ret = oWrapper.udAddress;
                    break;
                case LicenceInfoType.UserName:
                    ret = oWrapper.udAttention;
                    break;
                case LicenceInfoType.City:
                    ret = oWrapper.udCity;
                    break;
                case LicenceInfoType.CompanyName:
                    ret = oWrapper.udCompanyName;
                    break;
                case LicenceInfoType.CountryCode:
                    ret = oWrapper.udCountryCode;
                    break;
                case LicenceInfoType.CustomerNumber:
                    ret = oWrapper.udCustomerNo;
                    break;
                case LicenceInfoType.Email:
                    ret = oWrapper.udEMail;
                    break;
                case LicenceInfoType.Fax:
                    ret = oWrapper.udFax;
                    break;
                case LicenceInfoType.Phone:
                    ret = oWrapper.udTelephone;
                    break;
                case LicenceInfoType.PostCode:
                    ret = oWrapper.udZIP;
                    break;
                case LicenceInfoType.StateCounty:
                    ret = oWrapper.udStateCounty;
                    break;
                case LicenceInfoType.ApplicationName:
                    ret = oWrapper.ApplicationName;
                    break;
            }



            oWrapper = null;

            // A null property from the wrapper would throw here, since Trim is called without a
            // null check.
            return ret.Trim();
        }


        /// <summary>
        /// Convenience overload that always reads from a newly initialised default wrapper.
        /// </summary>
        public static string GetLicenceInfo(LicenceInfoType whichInfo)
        {
            return GetLicenceInfo(whichInfo, null);
        }

        /// <summary>
        /// This function is used to figure out the valid mail software edition from an instance 
        /// of ORB6RUNT object. 
        /// </summary>
        /// <param name="oWrapper">The class instance to retrieve info from.</param>
        /// <returns></returns>
        public static SoftwareEdition GetSiteLocalSoftwareEdition(IWOBR6RUNT oWrapper)
        {
            SoftwareEdition ret = SoftwareEdition.Invalid;
            if (oWrapper != null)
            {
                // Like the Data Station variant, this sets ProductID and ApplicationName on the
                // caller's wrapper as a side effect.
                int currentEdition = oWrapper.CurrentEdition;
                oWrapper.ProductID = currentEdition;
                switch (currentEdition)
                {
                    // Only edition 62 is recognised; every other edition yields Invalid.
                    case 62:
                        oWrapper.ApplicationName = "SiteLocal";
                        ret = SoftwareEdition.Standard;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// This function is used to figure out the valid software edition from an instance 
        /// of ORB6RUNT object. 
        /// </summary>
        /// <param name="oWrapper">The class instance to retrieve info from.</param>
        /// <returns></returns>
        public static SoftwareEdition GetDataStationSoftwareEdition(IWOBR6RUNT oWrapper)
        {
            SoftwareEdition ret = SoftwareEdition.Invalid;
            if (oWrapper != null)
            {
                // No licence check is made here, unlike GetValidSoftwareEdition, so a professional
                // or production key is reported as such even if it would fail DoCheckLicense.
                int currentEdition = oWrapper.CurrentEdition;
                oWrapper.ProductID = currentEdition;
                switch (currentEdition)
                {
                    case (int)DSProductID.standardID:
                        oWrapper.ApplicationName = "Data Station";
                        ret = SoftwareEdition.Standard;
                        break;
                    case (int)DSProductID.professionalID:
                        oWrapper.ApplicationName = "Data Station PROF";
                        ret = SoftwareEdition.Professional;
                        break;
                    case (int)DSProductID.productionID:
                        oWrapper.ApplicationName = "Data Station PROD";
                        ret = SoftwareEdition.Production;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// This method is used to figure out if the software has switched from one edition
        /// to another - in this case, the mode of operation of the software changes, 
        /// and should be reset. That's typically of the case when a manager of the software
        /// enters a registration key, while running the software.
        /// </summary>
        /// <returns></returns>
        public static bool HasInvalidSoftwareEdition()
        {

            // This wrapper is used only for CurrentEdition; ValidSoftwareEdition below builds
            // another one of its own.
            IWOBR6RUNT registrationWrapper = InitWrapper();

            int editionID = registrationWrapper.CurrentEdition;

            // if the edition is not standard, but the software still runs
            // as standard edition, then the mode of operation must be reset.
            if (editionID != (int)DSProductID.standardID
                && ValidSoftwareEdition == SoftwareEdition.Standard)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// This method is used to figure out if the software has switched from one edition
        /// to another - in this case, the mode of operation of the software changes, 
        /// and should be reset. That's typically of the case when a manager of the software
        /// enters a registration key, while running the software.
        /// </summary>
        /// <returns></returns>
        public static bool HasInvalidSoftwareEdition(IWOBR6RUNT oWrapper)
        {
            bool ret = false;

            // A null wrapper reports no edition change rather than falling back to the default
            // wrapper.
            if (oWrapper != null)
            {
                int editionID = oWrapper.CurrentEdition;

                // if the edition is not standard, but the software still runs
                // as standard edition, then the mode of operation must be reset.
                if (editionID != (int)DSProductID.standardID
                    && ValidSoftwareEdition == SoftwareEdition.Standard)
                {
                    ret = true;
                }
            }

            return ret;

        }

        #endregion 

        /// <summary>
        /// utility to return a wrapper that's ready to go, with applicationcode, version and productcodeversion all looted from the primary
        /// online software.
        /// </summary>
        /// <returns></returns>
        public static IWOBR6RUNT InitWrapper(string appCode, string productCodeVersion, string editions)
        {
            IWOBR6RUNT wr;
            // The 64-bit process needs the 64-bit wrapper class; the two are chosen here so
            // callers only ever see the interface.
            if (Environment.Is64BitProcess)
            {
                wr = new WOBR6RUNT64(true);
            }
            else
            {
                wr = new WOBR6RUNT(true);
            }
            if (wr != null)
            {
                // Version comes from the entry assembly, not from a parameter, in this overload.
                wr.Version = ProductVersion();
                wr.PCversion = productCodeVersion;
                wr.ApplicationCode = appCode;
                wr.Editions = editions;
                wr.ApplicationName = appCode;
            }
            return wr;
        }

        /// <summary>
        /// utility to return a wrapper that's ready to go, with applicationcode, version and productcodeversion all looted from the primary
        /// online software.
        /// </summary>
        /// <param name="version">The value for the Version property of the wrapper</param>
        /// <param name="productCodeVersion">Old product code version to use to get a valid licence key.</param>
        /// <param name="applicationCode">The value of Application Code for the wrapper</param>
        /// <param name="editions">The comma delimited list of valid product IDs associated with this 
        /// wrapper version.</param>
        /// <returns></returns>
        public static IWOBR6RUNT InitWrapper(string version, string productCodeVersion, string applicationCode,
            string editions)
        {
            // The application code doubles as the application name.
            return InitWrapper(version, productCodeVersion, applicationCode, applicationCode, editions);
        }

        /// <summary>
        /// utility to return a wrapper that's ready to go, with applicationcode, version and productcodeversion all looted from the primary
        /// online software.
        /// </summary>
        /// <param name="version">The value for the Version property of the wrapper</param>
        /// <param name="productCodeVersion">Old product code version to use to get a valid licence key.</param>
        /// <param name="applicationCode">The value of Application Code for the wrapper</param>
        /// <param name="applicationName">The application name for the wrapper.</param>
        /// <param name="editions">The comma delimited list of valid product IDs associated with this 
        /// wrapper version.</param>
        /// <returns></returns>
        public static IWOBR6RUNT InitWrapper(string version, string productCodeVersion,
            string applicationCode, string applicationName, string editions)
        {
            IWOBR6RUNT wr;
            if (Environment.Is64BitProcess)
            {
                wr = new WOBR6RUNT64(true);
            }
            else
            {
                wr = new WOBR6RUNT(true);
            }
            if (wr != null)
            {
                wr.Version = version;
                wr.PCversion = productCodeVersion;
                wr.ApplicationCode = applicationCode;
                wr.ApplicationName = applicationName;
                wr.Editions = editions;
            }
            return wr;
        }

        /// <summary>
        /// utility to return a wrapper that's ready to go, with applicationcode, version and productcodeversion all looted from the primary
        /// online software.
        /// </summary>
        /// <returns></returns>
        public static IWOBR6RUNT InitWrapper()
        {
            IWOBR6RUNT wr;
            if (Environment.Is64BitProcess)
            {
                wr = new WOBR6RUNT64(true);
            }
            else
            {
                wr = new WOBR6RUNT(true);
            }
            if (wr != null)
            {
                wr.Version = ProductVersion();
                // Fixed product code version and application code for Data Station; editions
                // become "20,21,22" from the DSProductID values.
                wr.PCversion = "6.0";
                wr.ApplicationCode = "DataStation";
                wr.ApplicationName = wr.ApplicationCode;
                string editions = (int)DSProductID.standardID + "," + (int)DSProductID.professionalID + "," + (int)DSProductID.productionID;
                wr.Editions = editions;
            }
            return wr;
        }

        /// <summary>
        /// Utility to figure out if the currently running registration is one where it's got an 
        /// expiry date for the core application. This could be a limit on how many trials
        /// are to be had, etc. This is also handy for the ribbon interface, where, in the
        /// word version of mail, we display this based on whether the license has a
        /// date limit for the core software.
        /// </summary>
        /// <returns></returns>
        public static bool HasExpiryDate()
        {
            IWOBR6RUNT wr = InitWrapper();
            // ExpiryData is read only after validating the stored key, so the wrapper reflects the
            // installed licence.
            try
            {
                wr.DoValidateRegistration(wr.LicenseKey);
            }
            catch (OBRegistrationProductNotRegisteredException)
            {
                // no key: the software runs as the Standard edition (GetValidSoftwareEdition), with no expiry date
                return false;
            }
            bool ret = wr.ExpiryData;
            wr = null;
            return ret;
        }

        /// <summary>
        /// Utility to figure out if the currently running registration is one where it's got an 
        /// expiry date for the core application. This could be a limit on how many trials
        /// are to be had, etc. This is also handy for the ribbon interface, where, in the
        /// word version of mail, we display this based on whether the license has a
        /// date limit for the core software.
        /// </summary>
        /// <param name="oWrapper">The ORB6RUNT object to interrogate</param>
        /// <returns></returns>
        public static bool HasExpiryDate(IWOBR6RUNT oWrapper)
        {
            bool ret = false;
            if (oWrapper != null)
            {
                oWrapper.DoValidateRegistration(oWrapper.LicenseKey);
                ret = oWrapper.ExpiryData;
                // Clearing the parameter does not affect the caller's wrapper.
                oWrapper = null;
            }
            return ret;
        }

        /// <summary>
        /// returns the actual expiry date of the currently running registration, the core of the software.
        /// </summary>
        /// <returns></returns>
        public static System.DateTime ExpiryDate()
        {
            // 1 Jan 1900 stands for no expiry; callers must test for it rather than null.
            System.DateTime ed = new DateTime(1900, 1, 1);
            IWOBR6RUNT wr = InitWrapper();
            // HasExpiryDate builds and validates its own wrapper, so the key is validated twice
            // per call.
            if (HasExpiryDate())
            {
                // is there an expiry set
                wr.DoValidateRegistration(wr.LicenseKey);
                ed = wr.ExpiryDate;
            }
            wr = null;
            return ed;
        }
        /// <summary>
        /// returns the actual expiry date of the currently running registration, the core of the software.
        /// </summary>
        /// <param name="oWrapper">The ORB6RUNT object to interrogate</param>
        /// <returns></returns>
        public static System.DateTime ExpiryDate(IWOBR6RUNT oWrapper)
        {
            System.DateTime ed = new DateTime(1900, 1, 1);
            if (oWrapper != null)
            {
                // The key is validated once inside HasExpiryDate and again below before ExpiryDate
                // is read.
                if (HasExpiryDate(oWrapper))
                {
                    // is there an expiry set
                    oWrapper.DoValidateRegistration(oWrapper.LicenseKey);
                    ed = oWrapper.ExpiryDate;
                }
            }
            return ed;
        }
    }
}
