/*
 * Sends an order to a web service in two steps: the order's Bd6Data bytes are uploaded as
 * multipart form data, then an order record built from its fields is posted as JSON, both tagged
 * with one new batch id. Each request blocks on a Task.Run-wrapped call on the Client set up by
 * the base class, and exceptions are swallowed, so failures show only as false. SendOrderToService
 * stores the order in the inherited Order first, so the base class's StoreOrderAsFile(bool) later
 * saves or removes that same order. ResendOrderToService, CheckService and
 * SendOrderToServiceViaStream return false or null without sending anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace OrderingServiceClient {
    public class FabServiceHandler : BaseServiceHandler, IOrderingServiceHandler
    {
        public FabServiceHandler(string clientBaseAddress)
        {
            // The base address is combined with the relative paths below, so "api/v1/Orders"
            // resolves under it only when the base address ends with a slash; with a base of
            // host/svc the request goes to host/api/v1/Orders.
            Client = InitHttpClient(clientBaseAddress);
        }

        /// <summary>
        /// Returns false without reading the given file or making a request.
        /// </summary>
        public bool ResendOrderToService(string fullPathFileName)
        {
            return false;
        }

        public bool SendOrderToService(OrderContent orderContent, string fullPathFileName)
        {
            bool result = false;
            // One batch id ties the uploaded file to the order created afterwards; both requests
            // carry it.
            var batchId = Guid.NewGuid();
            Order = orderContent;
            // The order is created only after the file upload succeeds; a failed upload returns
            // false without a second request.
            if (UploadFile(Order, batchId))
            {
                result = SendOrder(Order, batchId);
            }
            return result;
        }

        public string CheckService()
        {
            // Returns null rather than a status string, and no request is made.
            return null;
        }

        public bool SendOrderToServiceViaStream(OrderContent orderContent, string fullPathFileName)
        {
            return false;
        }

        async private void Logon(string userName, string password)
        {
            try
            {
                // Clears the Accept headers on the shared Client, so requests sent after this one
                // no longer carry the application/json Accept added by InitHttpClient.
                Client.DefaultRequestHeaders.Accept.Clear();
                Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                var credentials = new Dictionary<string, string> { { "Email", userName }, { "Password", password } };
                // The leading slash makes this path resolve from the host root, dropping any path
                // in the base address.
                Task<HttpResponseMessage> runTask = Task.Run(async () => await Client.PostAsync("/account/login", new FormUrlEncodedContent(credentials)));
                runTask.Wait();
                var t = runTask.Result;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private StringContent OrderToContent(OrderContent order, Guid batchId)
        {
            try
            {
                // A null ShippingAddress is replaced by a blank OrderAddress, so the address
                // fields are sent with its default values instead of throwing.
                var address = order.ShippingAddress ?? new MELTAZA.ELNOREN.Data.OrderAddress();
                var ordCreate = new OrderCreateVm
                {
                    Comment = order.OrderNote,
                    BatchId = batchId.ToString("N"),
                    City = address.City,
                    DeliveryDate = order.ShippingDate,
                    OrderData = "",
                    OrderNumber = order.Reference,
                    Address1 = address.AddressLine1,
                    Address2 = address.AddressLine2,
                    ZipCode = address.PostcodeZIP,
                    Country = address.Country
                };
                var serializer = new JavaScriptSerializer();
                // JavaScriptSerializer writes DeliveryDate in its "\/Date(milliseconds)\/" form;
                // OrderData is always sent as an empty string.
                return new StringContent(serializer.Serialize(ordCreate), System.Text.Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return null;
        }

        private HttpResponseMessage RunUploadTask(StreamContent streamContent, Guid batchId)
        {
            if (streamContent != null)
            {
                try
                {
                    // Disposing the multipart content also disposes the nested StreamContent and
                    // its MemoryStream, which happens only after the response has arrived.
                    using (var dataContent = new MultipartFormDataContent())
                    {
                        // The batch id goes in a header of the multipart content, not of the
                        // client, so it applies only to this request.
                        dataContent.Headers.Add("x-batch-id", batchId.ToString("N"));
                        dataContent.Add(streamContent);
                        Task<HttpResponseMessage> runTask = Task.Run(async () => await Client.PostAsync($"api/v1/Orders/upload", dataContent));
                        runTask.Wait();
                        return runTask.Result;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        private bool SendOrder(OrderContent content, Guid batchId)
        {
            // Starts as true and becomes false when the post throws, the status is not 2xx, or a
            // 2xx body equals "failed" ignoring case; any other 2xx body, including an empty one,
            // counts as success.
            bool result = true;
            HttpResponseMessage response = null;
            var httpContent = OrderToContent(content, batchId);
            try
            {
                Task<HttpResponseMessage> runTask = Task.Run(async () => await Client.PostAsync($"api/v1/Orders", httpContent));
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

        /// <summary>
        /// Returns false with no request when Bd6Data is null or empty.
        /// </summary>
        bool UploadFile(OrderContent content, Guid batchId)
        {
            bool success = false;
            if (content.Bd6Data != null && content.Bd6Data.Length > 0)
            {
                MemoryStream stream = new MemoryStream();
                // Write leaves the position at the end of the data, so the stream is rewound
                // before it is sent.
                stream.Write(content.Bd6Data, 0, content.Bd6Data.Length);
                stream.Position = 0;
                StreamContent streamContent = new StreamContent(stream);
                // The form field name and file name are fixed, so every upload is named
                // datastation.bd6 whatever the order's FileName holds.
                streamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = "datastation.bd6"
                };
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                var response = RunUploadTask(streamContent, batchId);
                // Only the status code is checked here; the reply body is not read.
                success = response != null && response.IsSuccessStatusCode;
            }

            return success;
        }
    }
}
