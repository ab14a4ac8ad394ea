/*
 * Builds the RTF text of an about-page plugin from three sources: licence data from the
 * registration wrapper, an application definition read from an XML .pkd file, and the running
 * assembly's version. PerformAction runs first and pulls the translation provider and root folder
 * out of the context's data object. LoadPkdFile needs that root to find the file, and it fills the
 * application table that GetAppVersion and VersionInfo read. Each visible string goes through
 * GetTranslation, which falls back to the given English text, and is joined with the RTF
 * control-word constants after RtfHeader. Registration failures raised while the key is read or
 * validated become translated message lines.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Data;

using MELTAZA.Galmevia.Registration;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Static helpers that read licence and edition data from SynoRa and turn any exception into a
    /// default value, so the exception never reaches the caller.
    /// </summary>
    public class LicenceInfo
    {
        public LicenceInfo()
        {

        }
        /// <summary>
        /// Returns an empty string when the lookup throws; the error is only written to the
        /// console.
        /// </summary>
        protected static string GetLicenceInfo(SynoRa.LicenceInfoType infoType)
        {
            string outVal = string.Empty;
            try
            {
                outVal = SynoRa.GetLicenceInfo(infoType);
            }
            catch(Exception e)
            {
                System.Console.WriteLine("GetLicenceInfo Error: " + e.Message);
            }
            return outVal;
        }
        /// <summary>
        /// Maps the current edition to the numeric product ID passed to the registration wrapper.
        /// Any edition not listed yields -1, and GetLicenseInfo then reports nothing because it
        /// needs an ID above zero. If reading the edition fails, GetSoftwareEdition falls back to
        /// GTP, which gives 20.
        /// </summary>
        protected static int GetProductID()
        {
            int outVal = -1;
            switch(GetSoftwareEdition())
            {
                case SoftwareEdition.GTP:
                    outVal = 20;
                    break;
                case SoftwareEdition.GTPBasePlatform:
                    outVal = 21;
                    break;
                case SoftwareEdition.GTPProfessional:
                    outVal = 22;
                    break;
            }
            return outVal;
        }
        //Software license / edition info
        private static SoftwareEdition GetSoftwareEdition()
        {
            // This default is returned when reading SynoRa.ValidSoftwareEdition throws.
            SoftwareEdition softwareEdition = SoftwareEdition.GTP;
            try
            {
                softwareEdition = SynoRa.ValidSoftwareEdition;
            }
            catch(Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
            return softwareEdition;
        }
    }

    public class AboutPluginBase : LicenceInfo
    {
        /// <summary>
        /// RTF control words for bold off, bold on and paragraph break. The trailing space ends
        /// each control word, so the text that follows is not read as part of it.
        /// </summary>
        const string be = @"\b0 ";
        const string bs = @"\b ";
        const string nl = @"\par ";
        string obRootPath;

        private DataTable appData;
        private IDataAccessible dataBlob;
        private IZalmeZa zalmeZa;

        /// <summary>
        /// Virtual so a derived plugin can report true; the base reports false.
        /// </summary>
        public virtual bool AppdefCompatibility
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Reads version from the first row of the loaded Application table and appends kitBuild
        /// unless it is "0". For example, version "6.1" with kitBuild "3" gives "6.1.3", and with
        /// kitBuild "0" it stays "6.1". Returns an empty string when no pkd data was loaded, the
        /// table has no rows or there is no version column.
        /// </summary>
        protected string GetAppVersion
        {
            get
            {
                string appVersion = string.Empty;
                if(appData != null)
                {
                    if(appData.Rows.Count > 0)
                    {
                        if(appData.Columns.Contains("version"))
                        {
                            appVersion = appData.Rows[0]["version"] as string;
                            if (appData.Columns.Contains("kitBuild"))
                            {
                                string kitBuild = appData.Rows[0]["kitBuild"] as string;
                                if (kitBuild != "0")
                                    appVersion = appVersion + "." + kitBuild;
                            }
                        }
                    }
                }
                return appVersion;
            }
        }

        #region Protected Properties

        protected string ObRootPath
        {
            get
            {
                return obRootPath;
            }
            set
            {
                obRootPath = value;
            }
        }
        protected DataTable AppData
        {
            get
            {
                return appData;
            }
            set
            {
                appData = value;
            }
        }
        protected IDataAccessible Blob
        {
            get
            {
                return dataBlob;
            }
            set
            {
                dataBlob = value;
            }
        }
        protected IZalmeZa ZalmeZa
        {
            get
            {
                return zalmeZa;
            }
            set
            {
                zalmeZa = value;
            }
        }

        #endregion

        #region Protected Static Functions

        /// <summary>
        /// Static so it can take any provider; with a null provider the default English text is
        /// returned unchanged.
        /// </summary>
        protected static string GetTranslation(IZalmeZa zalmeZa, int textID, string defaultString)
        {
            string trans = defaultString;
            if (zalmeZa != null)
            {
                trans = zalmeZa.GetTranslation(textID, defaultString);
            }
            return trans;
        }
        /// <summary>
        /// Opens an RTF document with a one-entry Arial font table and starts a plain paragraph.
        /// The outermost group is left open, so the caller appends the body text and the closing
        /// brace.
        /// </summary>
        protected static string RtfHeader()
        {
            string header = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1031{\fonttbl{\f0\fswiss\fcharset0 Arial;}}";
            header = header + @"\viewkind4\uc1\pard\f0\fs20 ";
            return header;

        }
        /// <summary>
        /// Ordinal, case-insensitive comparison; two null strings count as equal because
        /// string.Compare treats them so.
        /// </summary>
        protected static bool StrEq(string s1, string s2)
        {
            bool match = false;
            if (string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0)
                match = true;
            return match;
        }

        #endregion

        #region IAboutPlugin Members
        /// <summary>
        /// Must run before LoadPkdFile and the text builders, since it sets the blob, the
        /// translation provider and the root folder they read. A context whose AnyObject is not an
        /// IDataAccessible clears the blob but keeps the provider and root from any earlier call.
        /// </summary>
        public virtual void PerformAction(IAboutPluginContext context)
        {
            if (context != null)
            {
                dataBlob = context.AnyObject as IDataAccessible;
                if (dataBlob != null)
                {
                    zalmeZa = dataBlob.GetStateValue("ZalmeZa") as IZalmeZa;
                    obRootPath = dataBlob.GetStateValue("OBRootPath") as string;
                }
            }
        }

        #endregion

        #region LicenseInfo
        /// <summary>
        /// Returns an empty string unless productID is above zero. The wrapper needs Version and
        /// ProductID set before its codes are read.
        /// </summary>
        protected string GetLicenseInfo(string productVersion, int productID)
        {
            StringBuilder sb = new StringBuilder();
            if (productID > 0)
            {
                string licensInfo = string.Empty;
                // Created outside the try, so an exception from InitWrapper reaches the caller.
                IWOBR6RUNT registration = SynoRa.InitWrapper();
                registration.Version = productVersion;
                registration.ProductID = productID;
                try
                {
                    string userCode = registration.UserCode;
                    if (userCode.Length > 0)
                    {
                        licensInfo = GetTranslation(ZalmeZa, 18003, "User code") + ": " + userCode + nl;
                        sb.AppendLine(licensInfo);
                    }
                    string key = registration.LicenseKey;
                    if (key.Length > 0)
                    {
                        // Product code and licence key are listed only when a key exists.
                        // Validation runs after they are appended, so any failure message follows
                        // the lines already written.
                        string productCode = registration.ProductCode;
                        if(productCode.Length > 0)
                        {
                            licensInfo = GetTranslation(ZalmeZa, 18002, "Product code") + ": " + productCode + nl;
                            sb.AppendLine(licensInfo);
                        }
                        licensInfo = GetTranslation(ZalmeZa, 18001, "Licence key") + ": " + key + nl;
                        sb.AppendLine(licensInfo);
                        // May throw one of the registration exceptions handled below; each one
                        // becomes a single translated line instead of the expiry date.
                        registration.DoValidateRegistration(key);
                        if(registration.ExpiryData)
                        {
                            string date = registration.ExpiryDate.ToShortDateString();
                            if(date.Length > 0)
                            {
                                licensInfo = GetTranslation(ZalmeZa, 16038, "Expiry date") + ": " + date + nl;
                                sb.AppendLine(licensInfo);
                            }
                        }
                    }
                }
                catch(OBRegistrationLicenceExpiredException)
                {
                    // The %Date% placeholder in the translated text is replaced by the short form
                    // of ExpiryDate.
                    string date = registration.ExpiryDate.ToShortDateString();
                    string message = GetTranslation(ZalmeZa, 16037, "Your licence key has expired %Date%.") + nl;
                    sb.AppendLine(message.Replace("%Date%", date));
                }
                catch(OBRegistrationLicenceFailedWrongLicenceCodeException)
                {
                    sb.AppendLine(GetTranslation(ZalmeZa, 16035, "Invalid Licence code") + nl);
                }
                catch(OBRegistrationLicenceInvalidProductCodeException)
                {
                    sb.AppendLine(GetTranslation(ZalmeZa, 16039, "Invalid product code") + nl);
                }
                catch(OBRegistrationProductNotRegisteredException)
                {
                    string message = GetTranslation(ZalmeZa, 16046, "Product (%versionNumber%) not registered") + nl;
                    sb.AppendLine(message.Replace("%versionNumber%", productVersion));
                }
                catch(OBRegistrationException)
                {
                    string message = GetTranslation(ZalmeZa, 16046, "Product (%versionNumber%) not registered") + nl;
                    sb.AppendLine(message.Replace("%versionNumber%", productVersion));
                }
                catch(Exception e)
                {
                    // Any other exception is only traced to debug output, and the text built so
                    // far is still returned.
                    System.Diagnostics.Debug.WriteLine(e.Message);
                }
            }
            return sb.ToString();
        }
        #endregion

        #region APPData
        /// <summary>
        /// Sets AppData from the Application table of the pkd XML file. AppData keeps its previous
        /// value if the root is unset, the file is missing, the XML fails to load or the table is
        /// absent.
        /// </summary>
        protected void LoadPkdFile(string applicationName)
        {
            string pkdFile = PkdFileName(applicationName);
            if (File.Exists(pkdFile))
            {
                try
                {
                    DataSet appDefinition = new DataSet(applicationName);
                    // Makes string comparison and sorting in the loaded tables independent of the
                    // user's regional settings.
                    appDefinition.Locale = System.Globalization.CultureInfo.InvariantCulture;
                    appDefinition.ReadXml(pkdFile);
                    if (appDefinition.Tables.Contains("Application"))
                    {
                        this.appData = appDefinition.Tables["Application"];
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
        }
        /// <summary>
        /// Builds root\Applications\Definitions\name.pkd; for example, root "D:\OB" and name "Lab"
        /// give "D:\OB\Applications\Definitions\Lab.pkd". Without a root it returns null, which
        /// File.Exists reports as a missing file.
        /// </summary>
        string PkdFileName(string applicationName)
        {
            string filePath = @"Applications\Definitions";
            string pkdFile = null;
            if (obRootPath != null)
            {
                pkdFile = Path.Combine(obRootPath, filePath + @"\" + applicationName + ".pkd");
            }
            return pkdFile;
        }
        #endregion


        /// <summary>
        /// Writes a bold "Manufacturer:" heading and then one paragraph per '|'-separated part,
        /// dropping empty parts, so "A||B|" gives lines A and B. An empty input gives an empty
        /// string with no heading.
        /// </summary>
        protected virtual string ManufacturerInfo(string manufacturerAddressDetails)
        {
            string txt = string.Empty;
            if (manufacturerAddressDetails.Length > 0)
            {
                txt = bs + GetTranslation(ZalmeZa, 17016, "Manufacturer") + @":\b0 \par "; ;
                char[] splitter = { '|' };
                string[] subVals = manufacturerAddressDetails.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                foreach (string sv in subVals)
                {
                    txt = txt + sv + nl;
                }
            }
            return txt;
        }
        protected virtual string VersionInfo(string name)
        {
            string info = name;
            string appVersion = GetAppVersion;

            if (appVersion.Length == 0)
            {
                Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                appVersion = "Plugin " + v.Major + "." + v.Minor + " (no pkd file)";
            }

            info = info + " " + appVersion;
            return info;
        }
    }
}
