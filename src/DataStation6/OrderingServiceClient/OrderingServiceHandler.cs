/*
 * Sends orders to a remote ordering service over HTTP, blocking the caller on every request.
 * OrderContent is the payload. SendOrderToService posts it as JSON to v1/orderupload.
 * SendOrderToServiceViaStream posts it as XML bytes through a progress-reporting stream to
 * v1/orderuploadstream. ResendOrderToService reloads an order saved in the failed-order folder,
 * asks v1/servicecheck whether the service answers success, and only then streams it. Both the
 * send and resend paths leave the order in the inherited Order property, which
 * StoreOrderAsFile(bool) then uses to keep or remove the saved file.
 */
using System;
using System.IO;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using RalleRex;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace OrderingServiceClient {
    [Serializable]
    public class OrderContent {
        public byte[] Bd6Data { get; set; }
        public string ClientApp { get; set; }
        public string FileName { get; set; }
        public string EmailAddress { get; set; }
        public string CcEmailAddress { get; set; }
        public string Reference { get; set; }
        public string OrderNote { get; set; }
        public string ContactPersonEmail { get; set; }
        public Guid OrderGuid { get; set; }
        public OrderAddress ShippingAddress { get; set; }
        public DateTime ShippingDate { get; set; }
    }

    public class OrderingServiceHandler : BaseServiceHandler, IOrderingServiceHandler  {

        /// <summary>
        /// Sent as the clientApp query value on the service check, and copied into ClientApp before
        /// a stream upload and in NewOrderContent.
        /// </summary>
        private const string appGuid = "YOUR-CLIENT-APP-ID";

        /// <summary>
        /// clientBaseAddress must be an absolute URI, since InitHttpClient passes it to the Uri
        /// constructor, which throws otherwise.
        /// </summary>
        public OrderingServiceHandler(string clientBaseAddress)
        {
            Client = InitHttpClient(clientBaseAddress);
        }

        /// <summary>
        /// Returns false when the file is missing or unreadable, when the check does not answer
        /// success, or when the upload fails. Exceptions from the check or upload are logged here.
        /// </summary>
        public bool ResendOrderToService(string fullPathFileName)
        {
            bool success = false;
            Order = DeserializeOrderContent(fullPathFileName);
            if (Order != null) {
                try
                {
                    var check = CheckService();
                    if (String.Compare("success", check, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        success = SendOrderToServiceViaStream(Order, default(string));
                    }
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Resend order to service", e.Message, (int)OBLogLevel.OBLog_Error);
                }
            }
            return success;
        }

        /// <summary>
        /// Gives "failed" when no response arrives or the status is not a success. Otherwise it
        /// gives the JSON string from the body, which may be empty.
        /// </summary>
        public string CheckService()
        {
            string result = "failed";
            var response = CheckServiceTask(default(HttpContent));
            if (response != null && response.IsSuccessStatusCode)
            {
                result = ResponseResult(response);
            }
            return result;
        }

        public bool SendOrderToService(OrderContent orderContent, string fullPathFileName)
        {
            Order = orderContent;
            return SendOrder(Order);
        }

        /// <summary>
        /// orderContent must not be null, and its ClientApp is overwritten on the caller's object.
        /// Success needs both a success status and a body whose JSON string equals success,
        /// ignoring case. A transport failure is swallowed in RunUploadTask and gives false.
        /// </summary>
        public bool SendOrderToServiceViaStream(OrderContent orderContent, string fullPathFileName)
        {
            bool success = false;
            orderContent.ClientApp = appGuid;
            FeedbackStream stream = new FeedbackStream(ObjectToByteArray(orderContent));
            stream.ProgressChanged += Stream_ProgressChanged;
            StreamContent streamContent = new StreamContent(stream);
            streamContent.Headers.Add("Content-Length", stream.Length.ToString(CultureInfo.InvariantCulture));
            streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            var response = RunUploadTask(streamContent);
            if (response != null && response.IsSuccessStatusCode)
            {
                string result = ResponseResult(response);
                if (String.Compare("success", result, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    success = true;
                }
            }

            return success;
        }

        private HttpResponseMessage CheckServiceTask(HttpContent content)
        {
            try {
                // HttpClient accepts a new Timeout only before it sends its first request. The
                // comparison skips the assignment once Timeout already holds 30 seconds, so
                // repeated checks leave it alone.
                TimeSpan timeout = TimeSpan.FromSeconds(30);
                var clientApp = appGuid;
                if (Client.Timeout != timeout)
                {
                    Client.Timeout = timeout;
                }

                Task<HttpResponseMessage> runTask = Task.Run(async () => await Client.GetAsync($"v1/servicecheck?clientApp={clientApp}"));
                // Wait rethrows any request failure, a timeout included, wrapped in an
                // AggregateException; the catch below turns it into a null return.
                runTask.Wait();
                return runTask.Result;
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("Upload Order", e.Message, (int)OBLogLevel.OBLog_Error);
            }
            return null;
        }

        /// <summary>
        /// Reads the file's bytes first and then deletes the file, so the file is gone after this
        /// call even if reading gave null. Shipping address, shipping date and OrderGuid keep their
        /// defaults.
        /// </summary>
        private OrderContent NewOrderContent(IOrder orderItem, string fullPathFileName)
        {
            var content = new OrderContent();
            content.FileName = Path.GetFileName(fullPathFileName);
            content.Bd6Data = ReadFile(fullPathFileName);
            content.ClientApp = appGuid;
            content.CcEmailAddress = orderItem.CCEmailAddress;
            content.EmailAddress = orderItem.EmailAddress;
            content.ContactPersonEmail = orderItem.ContactPersonEmail;
            content.Reference = orderItem.Reference;
            content.OrderNote = orderItem.OrderNote;
            RemoveTempFile(fullPathFileName);
            return content;
        }

        private byte[] ReadFile(string fileName)
        {
            byte[] rtbytes = null;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                try
                {
                    rtbytes = File.ReadAllBytes(fileName);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
            return rtbytes;
        }
        private void RemoveTempFile(string fullPathFileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fullPathFileName) && File.Exists(fullPathFileName))
                {
                    File.Delete(fullPathFileName);
                }
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("Error deleting file", "Error deleting " + Path.GetDirectoryName(fullPathFileName) + " after emailing - " + e.Message, (int)OBLogLevel.OBLog_Warning);
            }
        }

        /// <summary>
        /// Serializes the whole order, file bytes included, as UTF-8 JSON, and returns null if
        /// serialization throws.
        /// </summary>
        private StringContent OrderToContent(OrderContent order)
        {
            try
            {
                var serializer = new JavaScriptSerializer();
                return new StringContent(serializer.Serialize(order), System.Text.Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return null;
        }

        /// <summary>
        /// Every exception, including one rethrown by Wait, is discarded and reported as a null
        /// response.
        /// </summary>
        private HttpResponseMessage RunUploadTask(StreamContent streamContent)
        {
            try {
                Task<HttpResponseMessage> runTask = Task.Run(async () => await Client.PostAsync($"v1/orderuploadstream", streamContent));
                runTask.Wait();
                return runTask.Result;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Starts as true and is cleared only when no response arrives, the status is not a
        /// success, or the body's JSON string equals failed, ignoring case. A success status with
        /// any other body, such as an empty one or "queued", counts as sent.
        /// </summary>
        private bool SendOrder(OrderContent content)
        {
            bool result = true;
            HttpResponseMessage response = null;
            var httpContent = OrderToContent(content);
            try {
                Task<HttpResponseMessage> runTask = Task.Run(async () => await Client.PostAsync($"v1/orderupload", httpContent));
                runTask.Wait();
                response = runTask.Result;
            }
            catch (Exception) { }

            if (response != null)
            {
                if (response.IsSuccessStatusCode == true)
                {
                    string responseResult = ResponseResult(response);
                    if (String.Compare("failed", responseResult, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
