/*
 * Collects installation facts about the product family from Windows Installer and the registry.
 * EnumProducts walks every MSI product through the msi.dll imports, reads its Publisher, keeps
 * those whose upper-cased publisher contains a filter, and fills a ProductInfo for each with more
 * MsiGetProductInfo calls. The parameterless EnumProducts runs that with a fixed filter. When no
 * kept product has a name containing "Data Station", it falls back to RegistryTools, which scans
 * the Uninstall registry key. DataStationVersion and QueryProductState are separate lookups that
 * turn registry values or an installer state code into a DsVersion or readable text.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BrivoRix
{
    public class ClientInstallation
    {
        #region Constants

        /// <summary>
        /// Win32 error codes returned by the msi.dll functions; CheckReturnValue turns them into
        /// messages.
        /// </summary>
        private const int ERROR_BAD_CONFIGURATION = 1610;
        private const int ERROR_INVALID_PARAMETER = 87;
        private const int ERROR_MORE_DATA = 234;
        private const int ERROR_NOT_ENOUGH_MEMORY = 8;
        private const int ERROR_NO_MORE_ITEMS = 259;
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_UNKNOWN_PROPERTY = 1608;

        /// <summary>
        /// Property names passed to MsiGetProductInfo; EnumProducts asks for publisher, name,
        /// version string, language, location and install date.
        /// </summary>
        private const string INSTALLPROPERTY_ASSIGNMENTTYPE = "AssignmentType";
        private const string INSTALLPROPERTY_HELPLINK = "HelpLink";
        private const string INSTALLPROPERTY_HELPTELEPHONE = "HelpTelephone";
        private const string INSTALLPROPERTY_INSTALLDATE = "InstallDate";
        private const string INSTALLPROPERTY_INSTALLEDPRODUCTNAME = "InstalledProductName";
        private const string INSTALLPROPERTY_INSTALLLOCATION = "InstallLocation";
        private const string INSTALLPROPERTY_INSTALLSOURCE = "InstallSource";
        private const string INSTALLPROPERTY_LANGUAGE = "Language";
        private const string INSTALLPROPERTY_LOCALPACKAGE = "LocalPackage";
        private const string INSTALLPROPERTY_PACKAGECODE = "PackageCode";
        private const string INSTALLPROPERTY_PACKAGENAME = "PackageName";
        private const string INSTALLPROPERTY_PRODUCTICON = "ProductIcon";
        private const string INSTALLPROPERTY_PRODUCTNAME = "ProductName";
        private const string INSTALLPROPERTY_PUBLISHER = "Publisher";
        private const string INSTALLPROPERTY_TRANSFORMS = "Transforms";
        private const string INSTALLPROPERTY_URLINFOABOUT = "URLInfoAbout";
        private const string INSTALLPROPERTY_URLUPDATEINFO = "URLUpdateInfo";
        private const string INSTALLPROPERTY_VERSION = "Version";
        private const string INSTALLPROPERTY_VERSIONMAJOR = "VersionMajor";
        private const string INSTALLPROPERTY_VERSIONMINOR = "VersionMinor";
        private const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";

        /// <summary>
        /// State codes returned by MsiQueryProductState, matched case by case in QueryProductState.
        /// </summary>
        private const int INSTALLSTATE_ABSENT = 2;
        private const int INSTALLSTATE_ADVERTISED = 1;
        private const int INSTALLSTATE_DEFAULT = 5;
        private const int INSTALLSTATE_INVALIDARG = -2;
        private const int INSTALLSTATE_UNKNOWN = -1;

        #endregion Constants

        #region API DLL Entry Points

        /// <summary>
        /// Fills the buffer with the product code at the given zero-based index and returns 0, or
        /// returns a nonzero code once the index passes the last product; the buffer needs room for
        /// 39 characters.
        /// </summary>
        [DllImport("msi.dll", SetLastError = true)]
        public static extern int MsiEnumProducts(int iProductIndex, StringBuilder lpProductBuf);

        [DllImport("msi.dll")]
        public static extern int MsiQueryProductState(string szProduct);

        [DllImport("msi.dll")]
        public static extern int MsiEnumComponents(int iProductIndex, StringBuilder lpProductBuf);

        /// <summary>
        /// len holds the buffer size in characters on input and the value length on output; a value
        /// longer than the buffer yields ERROR_MORE_DATA instead of a truncated string.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property,
                                                    [Out] StringBuilder valueBuf, ref int len);

        #endregion API DLL Entry Points

        public ProductInfoList EnumProducts()
        {
            // A single enumeration covers the filter, so every matching MSI product appears once in
            // the combined list.
            var msi = EnumProducts(@"EVVODOR");
            var msiNew = new ProductInfoList();

            msi.Append(msiNew);
            // Find matches any product name that contains "Data Station", ignoring case.
            var ds = msi.Find("Data Station");
            // The registry is read only when the MSI list has no such product, so a product found
            // both ways is listed once.
            if (ds == null)
            {
                ds = DataStationInstallation();
                if (ds != null)
                {
                    msi.AddProductInfo(ds);
                }
            }

            return msi;
        }

        /// <summary>
        /// Returns null when no Uninstall subkey matches; otherwise returns the ProductInfo read
        /// from the key RegistryTools found, with the product code taken from the braces in the key
        /// name.
        /// </summary>
        public ProductInfo DataStationInstallation()
        {
            ProductInfo pi = null;

            var reg = new RegistryTools();
            var key = reg.DataStationUninstallRegistryKey();
            if (key != null)
            {
                reg.IntallationDetails(key, out pi);
            }

            return pi;
        }

        /// <summary>
        /// If the registry key that RegistryTools reads is missing, both fields stay empty strings;
        /// if the key exists but a value is missing or not a string, that field becomes null.
        /// </summary>
        public DsVersion DataStationVersion()
        {
            var dsVersion = string.Empty;
            var installCount = string.Empty;

            var reg = new RegistryTools();
            reg.DsVersion(ref dsVersion, ref installCount);

            return new DsVersion(dsVersion, installCount);
        }

        /// <summary>
        /// Any state code other than the five constants yields an empty string.
        /// </summary>
        public string QueryProductState(string product)
        {
            var result = string.Empty;
            switch (MsiQueryProductState(product))
            {
                case INSTALLSTATE_ABSENT:
                    result = @"The product is installed for a different user";
                    break;
                case INSTALLSTATE_ADVERTISED:
                    result = @"The product is advertised but not installed";
                    break;
                case INSTALLSTATE_DEFAULT:
                    result = @"The product is installed for the current user";
                    break;
                case INSTALLSTATE_INVALIDARG:
                    result = @"An invalid parameter was passed to the function";
                    break;
                case INSTALLSTATE_UNKNOWN:
                    result = @"The product is not advertised or installed";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gives a fixed message for the seven known error codes and an empty string for any other
        /// code.
        /// </summary>
        private static string CheckReturnValue(int r)
        {
            var result = string.Empty;
            switch (r)
            {
                case ERROR_BAD_CONFIGURATION:
                    result = "The configuration data for this product is corrupt. Contact your support personnel.";
                    break;
                case ERROR_INVALID_PARAMETER:
                    result = "The parameter is incorrect.";
                    break;
                case ERROR_NO_MORE_ITEMS:
                    result = "No more data is available.";
                    break;
                case ERROR_NOT_ENOUGH_MEMORY:
                    result = "Not enough storage is available to process this command.";
                    break;
                case ERROR_SUCCESS:
                    result = "The operation completed successfully.";
                    break;
                case ERROR_UNKNOWN_PROPERTY:
                    result = "Unknown property.";
                    break;
                case ERROR_MORE_DATA:
                    result = "More data is available.";
                    break;
            }
            return result;
        }

        /// <summary>
        /// stringLen is both the StringBuilder capacity and the length passed to MSI, so a value
        /// that does not fit, or any failure such as an unknown property, returns an empty string
        /// instead of throwing.
        /// </summary>
        private static string GetProductInfo(int stringLen, string productCode, string propertyName)
        {
            string result = string.Empty;
            var sb = new StringBuilder(stringLen);
            if (MsiGetProductInfo(productCode, propertyName, sb, ref stringLen) == ERROR_SUCCESS)
            {
                result = sb.ToString();
            }
            return result;
        }

        /// <summary>
        /// The filter is compared with the upper-cased publisher, so it must be upper case itself,
        /// for example "EVVODOR". A null or empty filter returns an empty list.
        /// </summary>
        public ProductInfoList EnumProducts(string publisherSubString)
        {
            ProductInfoList pil = new ProductInfoList();

            // 38 Characters + Zero-Byte == 39 
            var productCode = new StringBuilder(39);
            var index = 0;

            // index++ passes the current index and then advances it, so the calls go 0, 1, 2 and
            // so on; the loop ends on the first nonzero return, whether that is
            // ERROR_NO_MORE_ITEMS or a failure.
            while (MsiEnumProducts(index++, productCode) == 0)
            {
                var pc = productCode.ToString();
                // Every product costs this one lookup, and products with no publisher are skipped
                // before the filter is checked.
                var publisher = GetProductInfo(512, pc, INSTALLPROPERTY_PUBLISHER);
                if (!string.IsNullOrEmpty(publisher))
                {
                    // Upper-casing only the publisher makes the match case-insensitive as long as
                    // the filter is upper case; for example "Acme Ltd" becomes "ACME LTD", which
                    // contains "ACME".
                    var publisherUpper = publisher.ToUpper();
                    if (!string.IsNullOrEmpty(publisherSubString))
                    {
                        if (publisherUpper.Contains(publisherSubString))
                        {
                            // The five further lookups run only for matching products, and any
                            // that fails leaves an empty string; install location gets a
                            // 2048-character buffer, the others 512.
                            ProductInfo pi = new ProductInfo
                            {
                                Publisher = publisher,
                                ProductName = GetProductInfo(512, pc, INSTALLPROPERTY_PRODUCTNAME),
                                ProductVersion = GetProductInfo(512, pc, INSTALLPROPERTY_VERSIONSTRING),
                                Language = GetProductInfo(512, pc, INSTALLPROPERTY_LANGUAGE),
                                InstallLocation = GetProductInfo(2048, pc, INSTALLPROPERTY_INSTALLLOCATION),
                                InstallDate = GetProductInfo(512, pc, INSTALLPROPERTY_INSTALLDATE),
                                ProductCode = pc,
                            };

                            pil.AddProductInfo(pi);
                        }
                    }
                }
            }
            return pil;
        }
    }
}
