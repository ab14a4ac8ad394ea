// Stand-in for the ordering web service (not in the repository) that the client of 109
// (OrderingServiceClient: OrderingServiceHandler, FabServiceHandler) calls. An HttpListener on
// 127.0.0.1 answers the calls the client makes, with JSON string bodies as the client reads them:
//   GET  v1/servicecheck?clientApp=..  -> "success"
//   POST v1/orderupload                -> the order as JSON; "success"
//   POST v1/orderuploadstream          -> the order as XML (XmlSerializer of OrderContent); "success"
//   POST account/login, api/v1/Orders/upload, api/v1/Orders  -> the second service's calls
// Every order taken is kept in memory (Orders) and written as a file into the orders folder.
// Written from the client's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;

namespace OrderingService.StandIn
{
    /// <summary>One call that delivered an order or an order file.</summary>
    public class ReceivedOrder
    {
        public string Path { get; set; }
        public string ClientApp { get; set; }
        public string Reference { get; set; }
        public string EmailAddress { get; set; }
        public string OrderGuid { get; set; }
        public string BatchId { get; set; }
        /// <summary>The second service's order fields (OrderNumber, Address1, City, ...).</summary>
        public Dictionary<string, object> Fields { get; set; }
        public byte[] Data { get; set; }
        public string FileName { get; set; }
    }

    public class OrderingServiceStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly List<ReceivedOrder> orders = new List<ReceivedOrder>();
        private Thread thread;

        /// <summary>Starts on 127.0.0.1 at the given port (0: a free one); orders go to ordersFolder.</summary>
        public OrderingServiceStandIn(int port, string ordersFolder)
        {
            OrdersFolder = ordersFolder;
            Directory.CreateDirectory(ordersFolder);
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "OrderingServiceStandIn" };
            thread.Start();
        }

        public string BaseAddress { get; private set; }
        public string OrdersFolder { get; private set; }
        /// <summary>False makes the service check answer "failed", as a service that is down.</summary>
        public bool Available { get; set; } = true;

        public IList<ReceivedOrder> Orders
        {
            get { lock (sync) { return orders.ToArray(); } }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, "\"" + e.Message.Replace("\"", "'") + "\"");
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            if (request.HttpMethod == "GET" && path == "/v1/servicecheck")
            {
                Reply(context, 200, Available ? "\"success\"" : "\"failed\"");
                return;
            }
            if (request.HttpMethod != "POST")
            {
                Reply(context, 404, "\"failed\"");
                return;
            }

            ReceivedOrder order;
            switch (path)
            {
                case "/v1/orderupload":
                    order = FromJson(Encoding.UTF8.GetString(body));
                    break;
                case "/v1/orderuploadstream":
                    order = FromXml(body);
                    break;
                case "/account/login":
                    Reply(context, 200, "\"success\"");
                    return;
                case "/api/v1/orders/upload":
                    order = new ReceivedOrder { BatchId = request.Headers["x-batch-id"], Data = FilePart(body, request.ContentType), FileName = "upload.bd6" };
                    break;
                case "/api/v1/orders":
                    order = FromJson(Encoding.UTF8.GetString(body));
                    order.BatchId = order.Fields.ContainsKey("BatchId") ? order.Fields["BatchId"] as string : null;
                    order.Reference = order.Fields.ContainsKey("OrderNumber") ? order.Fields["OrderNumber"] as string : null;
                    break;
                default:
                    Reply(context, 404, "\"failed\"");
                    return;
            }

            Keep(order, body, path == "/v1/orderuploadstream" ? ".xml" : path == "/api/v1/orders/upload" ? ".bin" : ".json");
            Reply(context, 200, "\"success\"");
        }

        private void Keep(ReceivedOrder order, byte[] body, string extension)
        {
            lock (sync)
            {
                order.Path = System.IO.Path.Combine(OrdersFolder, (orders.Count + 1).ToString("0000") + extension);
                File.WriteAllBytes(order.Path, body);
                orders.Add(order);
            }
        }

        private static ReceivedOrder FromJson(string json)
        {
            var fields = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
            var order = new ReceivedOrder { Fields = fields };
            order.ClientApp = Field(fields, "ClientApp");
            order.Reference = Field(fields, "Reference");
            order.EmailAddress = Field(fields, "EmailAddress");
            order.OrderGuid = Field(fields, "OrderGuid");
            order.FileName = Field(fields, "FileName");
            string data = Field(fields, "Bd6Data");
            object list;
            if (fields.TryGetValue("Bd6Data", out list) && list is System.Collections.ArrayList)
            {
                var bytes = (System.Collections.ArrayList)list;
                order.Data = new byte[bytes.Count];
                for (int i = 0; i < bytes.Count; i++) order.Data[i] = Convert.ToByte(bytes[i]);
            }
            else if (!string.IsNullOrEmpty(data))
            {
                order.Data = Convert.FromBase64String(data);
            }
            return order;
        }

        private static string Field(Dictionary<string, object> fields, string name)
        {
            object value;
            return fields.TryGetValue(name, out value) && value != null ? value.ToString() : null;
        }

        private static ReceivedOrder FromXml(byte[] body)
        {
            var doc = new XmlDocument();
            using (var memory = new MemoryStream(body))
            {
                doc.Load(memory);
            }
            Func<string, string> text = name => doc.DocumentElement.SelectSingleNode(name)?.InnerText;
            string data = text("Bd6Data");
            return new ReceivedOrder
            {
                ClientApp = text("ClientApp"),
                Reference = text("Reference"),
                EmailAddress = text("EmailAddress"),
                OrderGuid = text("OrderGuid"),
                FileName = text("FileName"),
                Data = string.IsNullOrEmpty(data) ? null : Convert.FromBase64String(data)
            };
        }

        /// <summary>The content of the first part of a multipart/form-data body.</summary>
        private static byte[] FilePart(byte[] body, string contentType)
        {
            int at = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return body;
            string boundary = "--" + contentType.Substring(at + 9).Trim('"');
            string latin = Encoding.GetEncoding("ISO-8859-1").GetString(body);
            int start = latin.IndexOf("\r\n\r\n", latin.IndexOf(boundary, StringComparison.Ordinal), StringComparison.Ordinal) + 4;
            int end = latin.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal);
            byte[] part = new byte[end - start];
            Array.Copy(body, start, part, 0, part.Length);
            return part;
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>OrderingService.StandIn.exe [port] [orders folder]: runs until Enter.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 10480;
            string folder = args.Length > 1 ? args[1] : System.IO.Path.Combine(Environment.CurrentDirectory, "ReceivedOrders");
            using (var service = new OrderingServiceStandIn(port, folder))
            {
                Console.WriteLine("Ordering service stand-in at " + service.BaseAddress + ", orders kept in " + folder + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
