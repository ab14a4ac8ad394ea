// Stand-in for the feedback web service (the "WCFServiceWebRole1" server, not in the repository).
// It answers the SOAP 1.1 calls of the client proxy IFeedbackService (041) on an HttpListener:
// FeedbackFromClient (a FeedbackItem) and FeedbackStreamFromClient (the serialised feedback as a stream),
// and keeps what it receives in its store folder: <id>.xml (client id and the call's body) and, for a
// stream upload, <id>.dat (the uploaded bytes). Each answer carries the new feedback id.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace FeedbackService.StandIn
{
    public class FeedbackServiceHost : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        readonly HttpListener listener = new HttpListener();

        /// <summary>Folder that holds every feedback received.</summary>
        public string Store { get; private set; }

        public FeedbackServiceHost(string prefix, string store)
        {
            Store = Directory.CreateDirectory(store).FullName;
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8731/";
            string store = args.Length > 1 ? args[1] : "FeedbackStore";
            using (var host = new FeedbackServiceHost(prefix, store))
            {
                Console.WriteLine("Feedback service stand-in on {0}, keeping feedback in {1}. Enter ends it.", prefix, host.Store);
                // without a console (started in the background) it runs until the process is ended
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Reply(context, 500, Fault(e.Message)); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request = XDocument.Parse(reader.ReadToEnd());
            XElement body = request.Root.Element(Soap + "Body").Elements().First();
            string id = Guid.NewGuid().ToString("D");
            XElement answer;
            if (body.Name == Tempuri + "FeedbackFromClient")
            {
                Keep(id, (string)body.Element(Tempuri + "clientId"), body, null);
                answer = new XElement(Tempuri + "FeedbackFromClientResponse", new XElement(Tempuri + "FeedbackFromClientResult", id));
            }
            else if (body.Name == Tempuri + "UploadRequest")
            {
                XElement header = request.Root.Element(Soap + "Header");
                string clientId = header == null ? null : (string)header.Element(Tempuri + "ClientId");
                byte[] data = Convert.FromBase64String((string)body.Element(Tempuri + "Stream") ?? string.Empty);
                Keep(id, clientId, new XElement(body.Name, new XAttribute("Length", data.Length)), data);
                answer = new XElement(Tempuri + "UploadResponse",
                    new XElement(Tempuri + "UploadSucceeded", data.Length > 0),
                    new XElement(Tempuri + "FeedbackId", data.Length > 0 ? id : null),
                    new XElement(Tempuri + "Message", data.Length > 0 ? "Received" : "Empty upload"));
            }
            else
            {
                Reply(context, 500, Fault("Unknown call " + body.Name));
                return;
            }
            Reply(context, 200, answer);
        }

        void Keep(string id, string clientId, XElement received, byte[] data)
        {
            if (data != null)
                File.WriteAllBytes(Path.Combine(Store, id + ".dat"), data);
            new XElement("Feedback", new XAttribute("Id", id), new XAttribute("ClientId", clientId ?? string.Empty),
                new XAttribute("Received", DateTime.Now), received).Save(Path.Combine(Store, id + ".xml"));
        }

        static XElement Fault(string message)
        {
            return new XElement(Soap + "Fault", new XElement("faultcode", "s:Server"), new XElement("faultstring", message));
        }

        static void Reply(HttpListenerContext context, int status, XElement body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName),
                new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
