/*
 * Offers two client calls to the update checker service, each on a proxy built from the same named
 * endpoint configuration. One sends a number and returns the text reply, or an empty string on
 * error. The other runs the availability check before the data request, and copies the shared
 * status message into this instance.
 */
using System;
using MELTAZA.ELNOREN.Tools;
using WcfClient.ObUpdateCheckerService;


namespace WcfClientLib
{
    public class ServiceTestClient
    {
        /// <summary>
        /// Any exception is printed to the console and logged, and the method then returns the
        /// empty string it started with.
        /// </summary>
        public string GetDataFromService(int value)
        {
            var result = string.Empty;

            //Create a proxy to with the endpoint configuration that contains 
            //the address of where the Service is listening

            var service = new ObUpdateCheckerServiceClient("BasicHttpsBinding_IObUpdateCheckerService");

            WcfClient.CertificateCheck.AcceptCertificate();

            try
            {
                //Call the service operations
                result = service.GetAdvertising(value);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                OBLogger.WriteOBLog("Error retrieving data from the server", ex.Message);
            }
            return result;
        }

        public string GetDataUsingDataContract(string txt)
        {
            string result = null;

            // Cleared first so that an earlier call's message does not remain if this call returns
            // early.
            ServiceStatusMessage = string.Empty;

            var service = new ObUpdateCheckerServiceClient("BasicHttpsBinding_IObUpdateCheckerService");

            WcfClient.CertificateCheck.AcceptCertificate();

            // The data request is sent only when the probe succeeds; otherwise the result stays
            // null.
            if(WcfClient.ServiceCheck.ServiceAvailable(service))
            {
                var upd = WcfClient.ServiceCheck.GetUpdateInformation(service, txt);
                // A failed request returns null from GetUpdateInformation, and the
                // null-conditional then keeps result null.
                result = upd?.ServerInfo;
            }
            // Copied after both calls, so it reflects whichever call ran last: the probe's error,
            // the data request's code, or empty.
            ServiceStatusMessage = WcfClient.ServiceCheck.ServiceStatusMessage;

            return result;
        }


        public string ServiceStatusMessage { get; set; }
    }
}
