/*
 * Stores an order that could not be sent as an XML file in a failed-order folder, reads it back,
 * and gives derived service handlers their HTTP helpers. ObjectToByteArray and ByteArrayToObject
 * convert OrderContent to and from XML bytes. SerializeOrderContent and DeserializeOrderContent
 * move those bytes to and from disk. Every stored file is named from the order's Reference plus
 * ".order" inside FailedOrderFolder, so StoreOrderAsFile and RemoveOrderFile address the same
 * file. StoreOrderAsFile(bool) acts on the Order property, so Order must be set before it is
 * called.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;
using RalleRex;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace OrderingServiceClient {
    public class BaseServiceHandler {
        /// <summary>
        /// A missing folder is created on each read. A failure to create it is only logged and the
        /// path is still returned, so a later write into it can throw.
        /// </summary>
        public string FailedOrderFolder {
            get {
                string orderFolder = MELTAZA.ELNOREN.Tools.RalleRexUtils.FailedOrderFolder;
                if (!Directory.Exists(orderFolder)) {
                    try {
                        Directory.CreateDirectory(orderFolder);
                    }
                    catch (Exception e)
                    {
                        OBLogger.WriteOBLog("Order Folder Create", e.Message, (int)OBLogLevel.OBLog_Error);
                    }
                }
                return orderFolder;
            }
        }

        public OrderContent Order {
            get; set;
        }

        /// <summary>
        /// Returns null for null input, and also when the bytes are not a valid XML OrderContent,
        /// because the deserializer's exception is logged and swallowed.
        /// </summary>
        public OrderContent ByteArrayToObject(byte[] bytes)
        {
            OrderContent content = null;
            if (bytes == null)
                return null;
            XmlSerializer serializer = new XmlSerializer(typeof(OrderContent));

            using (var memStream = new MemoryStream(bytes))
            using (XmlReader reader = XmlReader.Create(memStream))
            {
                try
                {
                    content = serializer.Deserialize(reader) as OrderContent;
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("Deserialize Order", e.Message, (int)OBLogLevel.OBLog_Error);
                }
            }

            return content;
        }

        public OrderContent DeserializeOrderContent(string fileName)
        {
            OrderContent content = null;
            if(!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                byte[] file = File.ReadAllBytes(fileName);
                content = ByteArrayToObject(file);
            }
            return content;
        }

        public byte[] ObjectToByteArray(OrderContent obj)
        {
            if (obj == null)
                return null;
            XmlSerializer serializer = new XmlSerializer(typeof(OrderContent));
            using (MemoryStream memoryStream = new MemoryStream())
            using (XmlWriter writer = XmlWriter.Create(memoryStream))
            {
                serializer.Serialize(writer, obj);
                return memoryStream.ToArray();
            }
        }

        public void RemoveOrderFile(OrderContent order)
        {
            // For Reference "A17" this targets A17.order in the failed-order folder, the same name
            // StoreOrderAsFile writes. Any failure to delete is ignored.
            string fileName = Path.Combine(FailedOrderFolder, order.Reference + ".order");
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns true only when no old file remains and the new bytes were written. If the delete
        /// fails silently, the file still exists and false is returned without writing. Errors from
        /// the write itself are not caught.
        /// </summary>
        public bool SerializeOrderContent(OrderContent order, string fileName)
        {
            bool rVal = false;
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }
            }
            if (!File.Exists(fileName))
            {
                byte[] bytes = ObjectToByteArray(order);
                File.WriteAllBytes(fileName, bytes);
                rVal = true;
            }

            return rVal;
        }

        public void StoreOrderAsFile(OrderContent order)
        {
            if (order != null)
            {
                var wholeFilename = Path.Combine(FailedOrderFolder, order.Reference + ".order");
                SerializeOrderContent(order, wholeFilename);
            }
        }

        public void StoreOrderAsFile(bool success)
        {
            if(!success)
            {
                StoreOrderAsFile(Order);
            }
            else
            {
                RemoveOrderFile(Order);
            }
        }

        /// <summary>
        /// Blocks until the body is read, then parses it as JSON and keeps it only if it is a JSON
        /// string. A body of "success" in quotes yields success, while an object or array gives an
        /// empty string. A body that is not valid JSON makes Deserialize throw, and nothing here
        /// catches that.
        /// </summary>
        protected string ResponseResult(HttpResponseMessage response)
        {
            string result = string.Empty;
            Task<string> readTask = Task.Run(async () => await response.Content.ReadAsStringAsync());
            readTask.Wait();
            if (readTask.Result != null)
            {
                var serializer = new JavaScriptSerializer();
                var r = serializer.Deserialize(readTask.Result, typeof(object)) as string;
                if (r != null && !string.IsNullOrEmpty(r))
                {
                    result = r;
                }
            }
            return result;
        }

        /// <summary>
        /// Relative request paths resolve against baseAddress, so it needs a trailing slash to keep
        /// its last segment. With a base path ending in /api/, the request v1/orderupload lands
        /// under /api/v1/orderupload, but without the slash the api segment is replaced. The
        /// ServicePointManager settings are process-wide and limit every connection in the process
        /// to TLS 1.2.
        /// </summary>
        protected HttpClient InitHttpClient(string baseAddress)
        {
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(baseAddress);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            return client;
        }

        public event EventHandler<FeedbackStreamProgressEventArgs> UploadProgress;
        /// <summary>
        /// Relays progress events from an upload stream to UploadProgress subscribers, passing the
        /// stream along as sender.
        /// </summary>
        protected void Stream_ProgressChanged(object sender, FeedbackStreamProgressEventArgs e)
        {
            UploadProgress?.Invoke(sender, e);
        }

        /// <summary>
        /// Left null here; a derived class assigns it before any request is made.
        /// </summary>
        protected HttpClient Client;
    }
}
