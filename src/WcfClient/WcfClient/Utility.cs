/*
 * Checks whether the update checker service can be reached and asks it for update information. The
 * outcome is reported both as a return value and in the shared static ServiceStatusMessage.
 * ServiceAvailable and GetUpdateInformation each clear that message when they start and set it
 * only when something fails, so callers read it after each call. ServiceAvailable forces TLS 1.2
 * for the whole process, checks local network state and then sends a probe call. The certificate
 * helpers can build and log an X.509 chain with online revocation checks. They also supply a TLS
 * callback that accepts a certificate with policy errors when its hash matches a value stored in
 * the resources.
 */
using System;
using System.ServiceModel.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using WcfClient.ObUpdateCheckerService;
using MELTAZA.ELNOREN.Tools;
using System.ServiceModel.Security;
using System.Security.Cryptography;
using WcfClient.Properties;

namespace WcfClient
{
    public class CertificateCheck
    {
        public static void AcceptCertificate()
        {
        }

        /// <summary>
        /// Reads the UpdateCheckerTest variable from the current user's environment only, not from
        /// process or machine scope. It returns true only on an exact, case-sensitive match; an
        /// unset variable gives null, which compares as unequal, so the result is false.
        /// </summary>
        private static bool IsTestingEnvironment(X509Certificate2 cert2)
        {
            var result = false;

            var testenv = Environment.GetEnvironmentVariable("UpdateCheckerTest", EnvironmentVariableTarget.User);

            if (String.Compare(testenv, "elnoren", StringComparison.Ordinal) == 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds the certificate's chain and returns whether the build succeeded. Every chain
        /// status entry is written to the log either way, so the log shows the reason for a false
        /// result.
        /// </summary>
        private static bool CheckCert(X509Certificate2 cert2)
        {
            var chain = new X509Chain();

            // Revocation is checked online for every certificate in the chain, so without network
            // access the revocation lookup can fail and the build can return false.
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

            var result = chain.Build(cert2);
            OBLogger.WriteOBLog("Verify certificate", string.Format("Build with flags returns {0}", result));

            foreach (var status in chain.ChainStatus)
            {
                OBLogger.WriteOBLog("Verify certificate", string.Format("{0}  --> {1}", status.Status, status.StatusInformation));
            }

            return result;
        }
    }

    public class ServiceCheck
    {

        /// <summary>
        /// Static, so every caller shares this one value, and each call to ServiceAvailable or
        /// GetUpdateInformation overwrites it; an empty string means the last call raised no error.
        /// </summary>
        public static string ServiceStatusMessage { get; set; }

        /// <summary>
        /// Sends txt as ClientInfo and returns the service's reply object. On any exception it logs
        /// the error, leaves a short fixed code such as "timeout" in ServiceStatusMessage and
        /// returns null.
        /// </summary>
        public static UpdateInformation GetUpdateInformation(IObUpdateCheckerService service, string txt)
        {

            ServiceStatusMessage = string.Empty;
            // EndpointNotFoundException and FaultException both derive from
            // CommunicationException, so they must be caught before it for their own handlers to
            // run.
            try
            {
                var updateInformation = new UpdateInformation
                {
                    ClientInfo = txt
                };

                // The request object is replaced by whatever the service returns, so the caller
                // receives the server's object, not the one built above.
                updateInformation = service.GetUpdateInformation(updateInformation);
                return updateInformation;
            }
            catch (TimeoutException timeProblem)
            {

                var errorString = string.Format("The service operation timed out. {0}", timeProblem.Message);
                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = "timeout";
            }
            catch (FaultException unhandledProblem)
            {
                var errorString = string.Format("An unknown exception was received. {0} {1}", unhandledProblem.Message, unhandledProblem.StackTrace);
                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = "unknown fault exception";
            }
            catch (EndpointNotFoundException endpointProblem)
            {
                var errorString = string.Format("There was a communication problem. {0} {1}", endpointProblem.Message,  endpointProblem.StackTrace);
                if (endpointProblem.InnerException != null)
                {
                    errorString += string.Format(" {0}", endpointProblem.InnerException.Message);
                }

                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = "end point not found";
            }
            catch (CommunicationException commProblem)
            {

                var errorString = string.Format("There was a communication problem. {0} {1}", commProblem.Message, commProblem.StackTrace);
                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = "communication problem";
            }
            catch (Exception e)
            {
                var errorString = string.Format("{0} {1}", e.Message, e.StackTrace);
                OBLogger.WriteOBLog("Error retrieving data from the server", errorString);
                ServiceStatusMessage = "unknown exception";
            }

            // Reached only after one of the catch blocks has run, so a null result always comes
            // with a non-empty ServiceStatusMessage.
            return null;
        }


        /// <summary>
        /// Returns true only when the local network is up and the probe call returns a non-empty
        /// string. On failure, ServiceStatusMessage holds the exception's own message text rather
        /// than the short codes that GetUpdateInformation uses.
        /// </summary>
        public static bool ServiceAvailable(IObUpdateCheckerService service)
        {
            var result = false;

            ServiceStatusMessage = string.Empty;

            // These ServicePointManager settings are process-wide, so every later HTTP connection
            // in the application, not just this service, is limited to TLS 1.2.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            try
            {
                // When no network interface is up, the service is never called and "no network" is
                // the only failure recorded.
                var net = NetworkAvailable();
                if (net == true)
                {       // Make sure we can even reach the update machine. 

                    // The probe passes the fixed argument 99 and uses only whether any text comes
                    // back; that text is logged.
                    string test = service.GetAdvertising(99);

                    // A null or empty reply leaves result false with ServiceStatusMessage still
                    // empty, so false does not always come with a message.
                    if (!String.IsNullOrEmpty(test))
                    {
                        result = true;
                        OBLogger.WriteOBLog("Update Checker response", test);
                    }
                }
                else
                {
                    ServiceStatusMessage = "no network";
                }
            }
            catch (TimeoutException timeProblem)
            {

                var errorString = string.Format("The service operation timed out. {0}", timeProblem.Message);
                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = timeProblem.Message;
            }
            catch (FaultException unhandledProblem)
            {
                var errorString = string.Format("An unknown exception was received. {0} {1}", unhandledProblem.Message, unhandledProblem.StackTrace);
                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = unhandledProblem.Message;
            }
            catch (EndpointNotFoundException endpointProblem)
            {
                var errorString = string.Format("There was a communication problem. {0} {1}", endpointProblem.Message, endpointProblem.StackTrace);
                if (endpointProblem.InnerException != null)
                {
                    errorString += string.Format(" {0}", endpointProblem.InnerException.Message);
                }

                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = endpointProblem.Message;
            }
            catch (CommunicationException commProblem)
            {
                var errorString = string.Format("There was a communication problem. {0} {1}", commProblem.Message, commProblem.StackTrace);
                OBLogger.WriteOBLog("Error retrieving data from the service", errorString);
                ServiceStatusMessage = commProblem.Message;
            }
            catch (Exception e)
            {
                var errorString = string.Format("{0} {1}", e.Message, e.StackTrace);
                OBLogger.WriteOBLog("Error retrieving data from the server", errorString);
                ServiceStatusMessage = e.Message;
            }

            return result;
        }
		
        // Check for blocked internet and/or wifi.
        static bool InternetAvailable(string uriString)
        {
            // Sends a request to uriString and returns true only when it gets a 200 OK. Any status
            // description the server sends is stored in ServiceStatusMessage.
            bool result = false;

            // Access the update site, which has the limited-access certificate.
            var webReq = WebRequest.Create(uriString) as HttpWebRequest;

            // WebRequest.Create gives an HttpWebRequest only for http and https addresses; for any
            // other scheme the cast yields null and the method returns false.
            if (webReq != null)
            {
                // Have to add a callback that also accepts the site's own certificate by its hash, 
                // otherwise we always return false.
                webReq.ServerCertificateValidationCallback += ValidateUpdateSiteCertificate;

                // Using try because server not available == exception.
                HttpWebResponse webresponse;

                try
                {
                    // This might generate an exception.
                    webresponse = webReq.GetResponse() as HttpWebResponse;
                }
                catch (System.Net.WebException exc)
                {            // We try to get the response so we could access the status description.

                    // An HTTP error status such as 404 still carries a response, so its
                    // description can be logged. DNS, connection or certificate failures carry no
                    // response and end as null.
                    if (exc.Response is HttpWebResponse)
                    {
                        webresponse = (HttpWebResponse)exc.Response;

                        OBLogger.WriteOBLog("Internet availability check", webresponse.StatusDescription);
                    }
                    else
                    {
                        webresponse = null;
                    }
                }

                // Only 200 counts; an error response recovered from the exception keeps result
                // false.
                if (webresponse != null && webresponse.StatusCode == HttpStatusCode.OK)
                {
                    result = true;
                }

                // The null-conditional chain covers a missing response or description; an error
                // response's description, such as "Not Found", replaces any earlier message.
                if (webresponse?.StatusDescription?.Length > 0)
                {
                    ServiceStatusMessage = webresponse.StatusDescription;
                    OBLogger.WriteOBLog("Internet availability check", ServiceStatusMessage);
                }
            }

            return result;
        }

        private static bool NetworkAvailable()
        {
            // Reports only whether some network connection is up, not whether the service host can
            // be reached.
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// TLS validation callback: a certificate that passes the normal checks is accepted as is.
        /// Otherwise it is accepted only when its hash string matches Resource.certhash.
        /// </summary>
        private static bool ValidateUpdateSiteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // A missing certificate or an empty stored hash rejects the connection outright rather
            // than comparing against nothing.
            var expectedHash = Resource.certhash;
            if (certificate == null || String.IsNullOrEmpty(expectedHash))
            {
                return false;
            }

            // Spaces are stripped and the comparison ignores case, so a stored value written as
            // space-separated lowercase hex pairs still matches the uppercase string that
            // GetCertHashString returns.
            return String.Equals(certificate.GetCertHashString(), expectedHash.Replace(" ", string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

    }
}
