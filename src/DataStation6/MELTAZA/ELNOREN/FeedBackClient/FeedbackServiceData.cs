/*
 * Talks to the remote feedback service over a channel built from an endpoint named in a config
 * file. InitService must run first: it creates the channel once per instance and registers the
 * certificate check. Until it succeeds, feedbackClient stays null and both send methods return an
 * empty string. SendItem passes a FeedbackItem in one call, while SendItemX binary-serializes
 * feedback data and streams it, reporting progress through ProgressChanged. Failures are logged
 * through OBLogger rather than thrown.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Configuration;
using RalleRex;
using MELTAZA.ELNOREN.Tools;
using FeedbackDetails;
using WCFServiceWebRole1;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public partial class FeedbackServiceData
    {
        private const string ENDPOINT = "HttpsConnection";
        /// <summary>
        /// Upper bound, in bytes, on the binary-serialized feedback that SendItemX will stream.
        /// </summary>
        private const int MAXUPLOAD = 125829120;
        private IFeedbackService feedbackClient;

        public event EventHandler<FeedbackStreamProgressEventArgs> ProgressChanged;

        #region Methods

        #region Public Methods
        /// <summary>
        /// An empty or missing config path leaves feedbackClient null without an error, so a later
        /// call tries again. Exceptions from channel creation or AcceptCertificate are logged and
        /// swallowed.
        /// </summary>
        public void InitService(string configFilePath)
        {
            if (feedbackClient == null)
            {
                try
                {
                    try { feedbackClient = CreateFeedBackServiceChannel(configFilePath); }
                    // Mono's WCF has no ConfigurationChannelFactory: read the same endpoint from the file
                    catch (TypeLoadException) { feedbackClient = CreateChannelFromConfigSection(configFilePath); }
                    AcceptCertificate();
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Init Service Failed", e.Message);
                }
            }
        }

        public static void AcceptCertificate()
        {
            // Adds a handler to the process-wide ServicePointManager callback, so it applies to
            // every HTTPS connection made through that API in the process.
            ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
            {
                bool result = false;
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert2 = cert as System.Security.Cryptography.X509Certificates.X509Certificate2;
                // A certificate that is not an X509Certificate2 is rejected.
                if (cert2 != null)
                {
                    bool ok = CheckCert(cert2);
                    // If the subject contains the fixed domain, acceptance needs a successful
                    // chain build and no name-mismatch flag. Any other subject must have no policy
                    // errors at all.
                    if (cert.Subject.ToUpper().Contains("EVVODOR.COM"))
                    {
                        result = ok && (errors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0;
                    }
                    else
                    {
                        result = errors == SslPolicyErrors.None;
                    }
                    // if test environment is active, any certificate the platform accepts is allowed
                    if (IsTestingEnvironment(cert2))
                    {
                        // This replaces the result from either branch above and logs the subject.
                        result = errors == SslPolicyErrors.None;
                        OBLogger.WriteOBLog("Running test environment", string.Format("Test certificate {0}", cert.Subject));
                    }
                }
                // log an error
                if (!result)
                {
                    OBLogger.WriteOBLog("Failed to verify certificate", string.Format("{0}", cert.Subject));
                }
                return (result);
            };


        }

        private static bool CheckCert(System.Security.Cryptography.X509Certificates.X509Certificate2 cert2)
        {
            // Revocation is checked online for every certificate in the chain, and no verification
            // rules are relaxed. The build result and each chain status are logged.
            System.Security.Cryptography.X509Certificates.X509Chain chain = new System.Security.Cryptography.X509Certificates.X509Chain();
            chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
            chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
            chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
            bool ok = chain.Build(cert2);
            OBLogger.WriteOBLog("Verify certificate", string.Format("Build with flags returns {0}", ok));
            foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus s in chain.ChainStatus)
            {
                OBLogger.WriteOBLog("Verify certificate", string.Format("{0}  --> {1}", s.Status, s.StatusInformation));
            }
            return ok;
        }

        private static bool IsTestingEnvironment(System.Security.Cryptography.X509Certificates.X509Certificate2 cert2)
        {
            // Reads the variable at user scope only and compares it ordinally, so the case must
            // match exactly.
            bool result = false;

            // Check to see if we are running in a development environment. This will relax the subject check to the platform's default validation.
            if (string.Compare(Environment.GetEnvironmentVariable("UpdateCheckerTest", EnvironmentVariableTarget.User), "elnoren", StringComparison.Ordinal) == 0)
            {
                result = true;
            }

            return (result);
        }

        public string SendItemX(string clientId, IFeedbackData item)
        {
            string result = string.Empty;
            if (this.feedbackClient != null)
            {
                FeedbackStream fbStream = null;
                try
                {
                    // A null item produces null bytes and an empty result. An oversized payload
                    // returns the literal "Exceeds MAXUPLOAD" without contacting the service.
                    byte[] feedbackBytes = ObjectToByteArray(item);
                    if (feedbackBytes != null && feedbackBytes.Length <= MAXUPLOAD)
                    {
                        fbStream = new FeedbackStream(feedbackBytes);
                        // Attaches this object's current ProgressChanged handlers. Because
                        // delegates are immutable, handlers subscribed after this line receive no
                        // progress for this upload.
                        fbStream.ProgressChanged += ProgressChanged;
                        UploadRequest request = new UploadRequest(clientId, fbStream);
                        UploadResponse response = feedbackClient.FeedbackStreamFromClient(request);
                        // An unsuccessful response leaves the result empty, the same as an
                        // exception does.
                        if (response.UploadSucceeded)
                        {
                            result = response.FeedbackId;
                        }
                    }
                        // Request too big
                    else if (feedbackBytes != null)
                    {
                        result = "Exceeds MAXUPLOAD";
                    }
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Feedback Send Item Failed", e.Message);
                }
                finally
                {
                    // Close the stream we used to create the request
                    if (fbStream != null) fbStream.Close();
                }
            }
            return result;
        }

        public string SendItem(string clientId, FeedbackItem item)
        {
            string result = string.Empty;
            if (this.feedbackClient != null)
            {
                try
                {
                    // Returns whatever string the service returns. An exception is logged and
                    // yields an empty result.
                    result = feedbackClient.FeedbackFromClient(clientId, item);
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Feedback Send Item Failed", e.Message);
                }
            }
            return result;
        }

        #endregion

        #region Support Methods
        private IFeedbackService CreateFeedBackServiceChannel(string configFilePath)
        {
            if (!string.IsNullOrEmpty(configFilePath) && File.Exists(configFilePath))
            {
                // Opens the given file as a standalone exe configuration and builds the factory
                // for the endpoint named by ENDPOINT. Returns null when the path is empty or the
                // file does not exist.
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFilePath }, ConfigurationUserLevel.None);
                ConfigurationChannelFactory<IFeedbackService> channelFactory = new ConfigurationChannelFactory<IFeedbackService>(ENDPOINT, config, null);
                return channelFactory.CreateChannel();
            }
            return null;
        }

        private byte[] ObjectToByteArray(IFeedbackData obj)
        {
            if (obj == null)
            {
                return null;
            }
            // The object's runtime type must be serializable. Otherwise Serialize throws, and
            // SendItemX catches and logs the exception.
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
        } 
        #endregion

        #endregion
    }
}
