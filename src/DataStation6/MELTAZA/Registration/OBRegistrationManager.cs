/*
 * Wraps one product's licence object (IWOBR6RUNT) for a registration control and turns its results
 * into booleans, values and user messages. The wrapper is built lazily from the product settings
 * the caller sets beforehand; every other member reaches it through RegistrationWrapper and does
 * nothing, or returns a default, while it is null. Reads go through Query, which also swallows
 * OBRegistrationException, and the send actions go through Send, which first copies the user's
 * details into the wrapper. ValidateRegistration picks the edition from a product code, validates
 * the key and leaves its outcome as text in Messages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.Galmevia.Registration;

namespace MELTAZA.Registration
{
    /// <summary>
    /// Runs one product's registration for the registration control (OBRegCtrl): builds the licence
    /// wrapper (083) for the product, loads and saves its codes and user details, validates a licence
    /// key and collects the messages for the user.
    /// </summary>
    public class OBRegistrationManager
    {
        /// <summary>
        /// Text piles up across calls: only ValidateRegistration clears it, and a failed wrapper
        /// build appends to it as well.
        /// </summary>
        private readonly StringBuilder messages = new StringBuilder();
        private IWOBR6RUNT registrationWrapper;

        public string ApplicationCode { get; set; }
        public string ApplicationName { get; set; }
        public string Editions { get; set; }
        public string ProductCodeVersion { get; set; }
        public string ProgramVersion { get; set; }

        /// <summary>
        /// The home company's details; keys are RegistrationDetails property names.
        /// </summary>
        public Dictionary<string, string> CompanyDetails { get; set; }

        /// <summary>
        /// The messages of the last validation.
        /// </summary>
        public string Messages
        {
            get { return messages.ToString(); }
        }

        /// <summary>
        /// The licence wrapper of this product, built on first use; null while the licence runtime
        /// cannot be loaded.
        /// </summary>
        public IWOBR6RUNT RegistrationWrapper
        {
            get
            {
                if (registrationWrapper == null)
                {
                    try
                    {
                        // A missing ProgramVersion falls back to SynoRa.ProductVersion(), and a
                        // missing ApplicationName falls back to ApplicationCode. The other values
                        // fall back to an empty string. A failed build leaves the field null, so
                        // each later access tries again and may append the same message again.
                        registrationWrapper = SynoRa.InitWrapper(ProgramVersion ?? SynoRa.ProductVersion(), ProductCodeVersion ?? string.Empty,
                            ApplicationCode ?? string.Empty, ApplicationName ?? ApplicationCode ?? string.Empty, Editions ?? string.Empty);
                    }
                    catch (OBRegistrationException ex)
                    {
                        messages.AppendLine(ex.Message);
                    }
                }
                return registrationWrapper;
            }
        }

        /// <summary>
        /// The edition the installed registration reports, 0 when there is none.
        /// </summary>
        public int DefineProductId()
        {
            // Query yields 0 both when there is no wrapper and when the read throws
            // OBRegistrationException.
            return Query(w => w.CurrentEdition, 0);
        }

        public string LoadProductCode(int edition)
        {
            // ProductID is set on the shared wrapper and stays set after the call, so any later
            // read on the wrapper refers to this edition.
            return Query(w => { w.ProductID = edition; return w.ProductCode; }, string.Empty);
        }

        public string LoadLicenceKey(int edition)
        {
            return Query(w => { w.ProductID = edition; return w.LicenseKey; }, string.Empty);
        }

        public RegistrationDetails LoadRegistrationDetails()
        {
            var details = new RegistrationDetails();
            // Without a wrapper the details come back with all properties left at their defaults.
            var w = RegistrationWrapper;
            if (w != null)
            {
                details.CustomerNumber = w.udCustomerNo;
                details.CompanyName = w.udCompanyName;
                details.ContactPerson = w.udAttention;
                details.StreetName = w.udAddress;
                details.PostCode = w.udZIP;
                details.City = w.udCity;
                details.Country = w.udCountryCode;
                details.County = w.udStateCounty;
                details.Phone = w.udTelephone;
                details.Fax = w.udFax;
                details.Email = w.udEMail;
            }
            return details;
        }

        /// <summary>
        /// Fills the fields the registration left empty from the home company's details.
        /// </summary>
        public void LoadRegistrationDetailsFromHomeCompanyDetails(RegistrationDetails details)
        {
            if (CompanyDetails == null)
            {
                return;
            }
            foreach (var detail in CompanyDetails)
            {
                // Keys that name no RegistrationDetails property are skipped. A property is set
                // only while its value is null or empty, so values loaded from the registration
                // always take precedence.
                var property = typeof(RegistrationDetails).GetProperty(detail.Key);
                if (property != null && string.IsNullOrEmpty((string)property.GetValue(details, null)))
                {
                    property.SetValue(details, detail.Value, null);
                }
            }
        }

        public bool SaveProductCode(string productCode)
        {
            var w = RegistrationWrapper;
            // Returns false when no wrapper exists; otherwise it returns the wrapper's own answer.
            return w != null && w.SaveProductCode(productCode);
        }

        public bool DoSendRegistration2Clipboard(RegistrationDetails details)
        {
            // Send first writes every detail into the wrapper's ud fields, so the output carries
            // the user's current entries rather than the stored ones.
            return Send(details, w => w.DoSendRegistration2Clipboard());
        }

        public bool DoSendRegistrationByEmail(RegistrationDetails details)
        {
            return Send(details, w => w.DoSendRegistrationByEmail());
        }

        public bool DoPreviewRegistration(RegistrationDetails details)
        {
            return Send(details, w => w.DoPreviewRegistration());
        }

        public bool DoSendRegistration2Printer(RegistrationDetails details)
        {
            return Send(details, w => w.DoSendRegistration2Printer());
        }

        /// <summary>
        /// Validates a licence key for the product the product code names; true only when the
        /// licence runtime accepts the key and the licence check passes.
        /// </summary>
        public bool ValidateRegistration(string licenceKey, string productCode)
        {
            // Cleared first so that Messages holds only this validation's text, plus any wrapper
            // build error raised just below.
            messages.Clear();
            var w = RegistrationWrapper;
            if (w == null)
            {
                return false;
            }
            try
            {
                // The edition is chosen from the product code before the key is checked. Like
                // LoadProductCode, it leaves ProductID changed on the wrapper.
                w.ProductID = w.GetProductIDfromPC(productCode);
                switch (w.DoValidateRegistration(licenceKey))
                {
                    // Only a successful validation reaches DoCheckLicense. A failed one is
                    // reported as an unregistered version, and any other result is reported as
                    // expired.
                    case eRegValidationResult.eRvrRegistrationOK:
                        return Report(w, w.DoCheckLicense());
                    case eRegValidationResult.eRvrRegistrationFailed:
                        return Report(w, eLicenseCheckResult.eWrongVersion);
                    default:
                        return Report(w, eLicenseCheckResult.eLicenseExpired);
                }
            }
            catch (OBRegistrationException ex)
            {
                // Two specific codes get fixed messages and bypass Report. Any other code is
                // reported as expired for OBRegistrationLicenceExpiredException and as an
                // unregistered version otherwise. Every path through this handler returns false.
                if (ex.Code == -2146434544)
                {
                    messages.AppendLine("Could not select the current edition. Please check whether the current editon is specified in one of the registration files (*.obr).");
                }
                else if (ex.Code == -2147483599)
                {
                    messages.AppendLine("The user code relevant data could not be verified.");
                }
                else
                {
                    Report(w, ex is OBRegistrationLicenceExpiredException ? eLicenseCheckResult.eLicenseExpired : eLicenseCheckResult.eWrongVersion);
                }
                return false;
            }
        }

        /// <summary>
        /// Appends the message for a result and returns true only for eOK. For example, eOK with
        /// ExpiryData set adds two lines: the registered line and the expiry line.
        /// </summary>
        private bool Report(IWOBR6RUNT w, eLicenseCheckResult result)
        {
            switch (result)
            {
                case eLicenseCheckResult.eOK:
                    messages.AppendLine(string.Format("{0} is registered.", w.ApplicationName));
                    if (w.ExpiryData)
                    {
                        messages.AppendLine("Your licence for " + w.ApplicationName + " will expire on " + w.ExpiryDate.ToShortDateString() + ".");
                    }
                    return true;
                case eLicenseCheckResult.eLicenseExpired:
                    // The date is read through Query, so a throwing read yields an empty date
                    // instead of an exception. The name here comes from the manager, not from the
                    // wrapper.
                    messages.AppendLine("Your licence for " + ApplicationName + " has expired on " + Query(x => x.ExpiryDate.ToShortDateString(), string.Empty) + "!");
                    return false;
                default:
                    // Every result other than eOK and eLicenseExpired lands here, including the
                    // results substituted in ValidateRegistration.
                    messages.AppendLine("This product version (" + ProgramVersion + ") has not yet been registered.");
                    return false;
            }
        }

        private bool Send(RegistrationDetails details, Func<IWOBR6RUNT, bool> send)
        {
            var w = RegistrationWrapper;
            if (w == null)
            {
                return false;
            }
            // All eleven fields are overwritten, including with null or empty values from details.
            w.udCustomerNo = details.CustomerNumber;
            w.udCompanyName = details.CompanyName;
            w.udAttention = details.ContactPerson;
            w.udAddress = details.StreetName;
            w.udZIP = details.PostCode;
            w.udCity = details.City;
            w.udCountryCode = details.Country;
            w.udStateCounty = details.County;
            w.udTelephone = details.Phone;
            w.udFax = details.Fax;
            w.udEMail = details.Email;
            return send(w);
        }

        /// <summary>
        /// Only OBRegistrationException is turned into the default; any other exception propagates
        /// to the caller.
        /// </summary>
        private T Query<T>(Func<IWOBR6RUNT, T> query, T defaultValue)
        {
            var w = RegistrationWrapper;
            if (w == null)
            {
                return defaultValue;
            }
            try
            {
                return query(w);
            }
            catch (OBRegistrationException)
            {
                return defaultValue;
            }
        }
    }
}
