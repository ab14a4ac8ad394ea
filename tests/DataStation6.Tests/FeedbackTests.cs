using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using FeedbackDetails;
using FeedbackService.StandIn;
using MELTAZA.ELNOREN.FeedBackClient;
using MELTAZA.ELNOREN.RenreBex;
using Xunit;

namespace DataStation6.Tests
{
    public class FeedbackTests : IDisposable
    {
        /// <summary>
        /// XML namespace of the feedback item's fields (Description, EndUser, FeedbackItems,
        /// InfoValue) in the received record.
        /// </summary>
        static readonly XNamespace Contract = "http://schemas.datacontract.org/2004/07/WCFServiceWebRole1";
        /// <summary>
        /// Namespace of the operation's parameter element `feedbackItemFromClient` that wraps the
        /// item.
        /// </summary>
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        readonly int port;
        /// <summary>
        /// Unique per test; created by the host or by a test, not here.
        /// </summary>
        readonly string store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public FeedbackTests()
        {
            // Binding port 0 lets the system pick a free port, which is read back and released so
            // the host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // the program's setting file, pointing at the stand-in
            string config = FileLoader.ServiceConfig();
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FeedBackService.config"))
                .Replace("127.0.0.1:8731", "127.0.0.1:" + port));
        }

        public void Dispose()
        {
            File.Delete(FileLoader.ServiceConfig());
            // Tests that never start the host or create the store leave no folder, so Delete is
            // guarded.
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }

        FeedbackServiceHost StartService()
        {
            // Callers wrap this in using, so the host stops listening at the end of each test.
            return new FeedbackServiceHost("http://127.0.0.1:" + port + "/", store);
        }

        XElement Received(string id)
        {
            // Throws if the host wrote no record for this id.
            return XElement.Load(Path.Combine(store, id + ".xml"));
        }

        [Fact]
        public void FeedbackWithExceptionContactAndFileReachesTheService()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            File.WriteAllText(file, "log line");
            // Appending the exception gives its ToString() text, which is why
            // "InvalidOperationException: boom" appears in the sent description.
            IFeedbackData feedback = new FeedbackData { Description = "===== Error =====" + Environment.NewLine + new InvalidOperationException("boom"), UserName = "Ann Smith", Email = "ann@example.com", UserPhone = "0123" };
            feedback.Attachments.Add(new Attachment(FileLoader.LoadFile(file), typeof(byte[]).FullName, file, FileLoader.FileExtension(file)) { FileSize = FileLoader.FileSize(file) });
            // an attachment the user unticked stays behind
            feedback.Attachments.Add(new Attachment(new byte[] { 1 }, typeof(byte[]).FullName, "screen.jpg", ".jpg") { Include = false });

            using (StartService())
            {
                string id = new FeedbackSubmit().Submit("client-1", feedback);

                XElement received = Received(id);
                Assert.Equal("client-1", (string)received.Attribute("ClientId"));
                XElement item = received.Descendants(Tempuri + "feedbackItemFromClient").Single();
                // Only the included attachment arrives; the unticked one is absent, so Single()
                // succeeds.
                Assert.Contains("InvalidOperationException: boom", (string)item.Element(Contract + "Description"));
                XElement user = item.Element(Contract + "EndUser");
                // EndUser's children arrive in the order email, name, phone.
                Assert.Equal(new[] { "ann@example.com", "Ann Smith", "0123" }, user.Elements().Select(e => e.Value));
                XElement attached = item.Element(Contract + "FeedbackItems").Elements().Single();
                // Only the file name is sent, not the temporary path.
                Assert.Equal(Path.GetFileName(file), attached.Elements().First().Value);
                byte[] sent = Convert.FromBase64String(attached.Descendants(Contract + "InfoValue").Single().Value);
                // The payload arrives Base64-encoded and compressed, so it is decoded and
                // uncompressed before comparing.
                Assert.Equal("log line", System.Text.Encoding.UTF8.GetString(FileLoader.UncompressByteArray(sent)));
            }
        }

        [Fact]
        public void FeedbackThatFailsToSendIsKeptAndSentAgain()
        {
            // The GUID and date belong to the feedback that is kept and later read back.
            IFeedbackData feedback = new FeedbackData { Description = "crash on start", Email = "ann@example.com", FeedbackItemGuid = Guid.NewGuid(), DateSubmitted = DateTime.Now };
            var client = new FeedbackServiceData();
            client.InitService(FileLoader.ServiceConfig());
            // no service: nothing comes back, so the feedback window keeps the feedback
            Assert.Equal(string.Empty, client.SendItemX("client-2", FeedbackDataTools.FeedbackPrepareForSending(feedback)));
            var handling = new FeedbackDataHandling();
            string kept = handling.SerializeFeedbackData(feedback, FileLoader.FeedbackTempDataFolder());
            Assert.True(File.Exists(kept));

            using (StartService())
            {
                // later, "send failed feedback": read the kept file, send the selected copy, delete the file
                IFeedbackData again = handling.DeserializeFeedbackData(kept);
                var resend = new FeedbackServiceData();
                resend.InitService(FileLoader.ServiceConfig());
                string id = resend.SendItemX("client-2", FeedbackDataTools.FeedbackPrepareForSending(again));
                // The name built from the read-back feedback equals the kept path, which the next
                // assertion proves by the file being gone.
                File.Delete(FeedbackDataHandling.BuildFileName(again, FileLoader.FeedbackTempDataFolder()));

                Assert.False(File.Exists(kept));
                Assert.Equal("client-2", (string)Received(id).Attribute("ClientId"));
                // The host also stores the raw serialized feedback as `<id>.dat`; deserializing it
                // shows the GUID survived the keep-and-resend round.
                IFeedbackData received = handling.DeserializeFeedbackData(File.ReadAllBytes(Path.Combine(store, id + ".dat")));
                Assert.Equal(feedback.FeedbackItemGuid, received.FeedbackItemGuid);
                Assert.Equal("crash on start", received.Description);
            }
        }

        /// <summary>Feedback of a type the program does not write.</summary>
        [Serializable]
        class OtherFeedback : FeedbackData
        {
        }

        [Fact]
        public void FeedbackBytesAndFilesHoldOnlyTheProgramsFeedbackTypes()
        {
            var handling = new FeedbackDataHandling();
            // No host runs here, so the store folder used as the serialization target is created
            // by hand.
            Directory.CreateDirectory(store);
            IFeedbackData feedback = new FeedbackData { Description = "crash on start", FeedbackItemGuid = Guid.NewGuid() };
            Assert.Empty(feedback.Attachments);
            Assert.Equal("crash on start", handling.DeserializeFeedbackData(handling.SerializeFeedbackData(feedback)).Description);
            Assert.Equal("crash on start", handling.DeserializeFeedbackData(handling.SerializeFeedbackData(feedback, store)).Description);

            IFeedbackData other = new OtherFeedback { Description = "other", FeedbackItemGuid = Guid.NewGuid() };
            // A subclass serializes, but reading it back, from bytes or from a file, gives null
            // instead of an object.
            Assert.Null(handling.DeserializeFeedbackData(handling.SerializeFeedbackData(other)));
            Assert.Null(handling.DeserializeFeedbackData(handling.SerializeFeedbackData(other, store)));
        }

        [Fact]
        public void AttachmentsOfOneNameFromTwoFoldersAreBothPacked()
        {
            IFeedbackData feedback = new FeedbackData { Description = "two logs", Email = "ann@example.com" };
            feedback.Attachments.Add(new Attachment(new byte[] { 1 }, typeof(byte[]).FullName, Path.Combine("first", "app.log"), ".log"));
            feedback.Attachments.Add(new Attachment(new byte[] { 2 }, typeof(byte[]).FullName, Path.Combine("second", "app.log"), ".log"));

            var item = FeedbackDataTools.FeedbackDataToFeedbackItem(feedback);

            // Two attachments with the same file name from different folders are both kept; one
            // keeps "app.log" as its key and the other gets a different key.
            Assert.Equal(2, item.FeedbackItems.Count);
            Assert.Contains("app.log", item.FeedbackItems.Keys);
        }

        [Fact]
        public void EmptyDescriptionIsSentAsGivenButNoFeedbackSendsNothing()
        {
            using (StartService())
            {
                var submit = new FeedbackSubmit();
                string id = submit.Submit("client-3", new FeedbackData { Description = string.Empty, Email = "ann@example.com" });
                // An empty description still produces a record, with an empty Description element.
                Assert.Equal(string.Empty, Received(id).Descendants(Contract + "Description").Single().Value);

                // Null feedback returns an empty id and writes nothing, leaving one record in the
                // store.
                Assert.Equal(string.Empty, submit.Submit("client-3", null));
                Assert.Single(Directory.GetFiles(store, "*.xml"));
            }
        }

        [Fact]
        public void NamedKeyContainersHoldTheirOwnKeys()
        {
            // Fresh GUID names keep each run from reusing a container left by an earlier one.
            var first = new RsaEncryption("test-" + Guid.NewGuid());
            var second = new RsaEncryption("test-" + Guid.NewGuid());
            try
            {
                Assert.NotEqual(first.KeyPublicXmlString, second.KeyPublicXmlString);
            }
            finally
            {
                // Runs even if the assertion fails, so the containers are removed either way.
                first.DeleteKeyFromContainer(null);
                second.DeleteKeyFromContainer(null);
            }
        }
    }
}
