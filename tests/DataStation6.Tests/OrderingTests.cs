/*
 * Exercises order sending end to end against a local OrderingServiceStandIn. A class fixture
 * starts that service and overwrites the client's machine-wide config file with its address, then
 * restores the previous file when the tests finish. Each test builds a
 * Sites/Company/Patient/Device/Job/Order item tree in a new InformationManager, reads it back as
 * IOrder and turns it into OrderContent. That content is then sent by stream, stored as a
 * failed-order file and resent, posted through FabServiceHandler, or handed to the mail program
 * through a reflected private method. Where a file travels, it is deserialised again to check that
 * it arrived intact.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;
using OrderingFormEditor;
using OrderingService.StandIn;
using OrderingServiceClient;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// The ordering stand-in on 127.0.0.1 and the client's OrderingService.config pointing at it,
    /// for the tests of this area; the config file found before is put back afterwards.
    /// </summary>
    public sealed class OrderingServiceFixture : IDisposable
    {
        /// <summary>
        /// The client later takes its address from OrderingServiceConfig.OrderingServiceAddress,
        /// and the tests expect that address to be the one written into this file.
        /// </summary>
        readonly string configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvvoDor", "DataStation", "OrderingService.config");
        /// <summary>
        /// Holds the file's earlier text, or null if no file existed; Dispose uses the null to
        /// choose between restoring the file and deleting it.
        /// </summary>
        readonly string savedConfig;

        public OrderingServiceFixture()
        {
            // The orders folder gets a Guid "N" suffix (32 hex digits, no dashes), so leftovers
            // from earlier runs cannot mix in; the real address is read back from BaseAddress
            // below rather than built here.
            Service = new OrderingServiceStandIn(0, Path.Combine(Path.GetTempPath(), "OrderingStandIn" + Guid.NewGuid().ToString("N")));
            // The old content must be read before the overwrite below, or it would be lost.
            savedConfig = File.Exists(configFile) ? File.ReadAllText(configFile) : null;
            // On a machine where the folder never existed, WriteAllText would throw
            // DirectoryNotFoundException without this; on an existing folder it does nothing.
            Directory.CreateDirectory(Path.GetDirectoryName(configFile));
            // The written config holds only the ordering service element, so any other settings of
            // a previous file are absent while the tests run.
            File.WriteAllText(configFile, "<configuration><MachineSettings><OrderingService>" + Service.BaseAddress + "</OrderingService></MachineSettings></configuration>");
        }

        public OrderingServiceStandIn Service { get; private set; }

        public void Dispose()
        {
            // Puts back exactly what was found, so running the tests leaves the machine's
            // configuration unchanged.
            if (savedConfig != null) File.WriteAllText(configFile, savedConfig); else File.Delete(configFile);
            // The service is disposed before its folder is deleted, so the recursive delete does
            // not race with files it is still writing.
            Service.Dispose();
            Directory.Delete(Service.OrdersFolder, true);
        }
    }

    /// <summary>
    /// xUnit runs classes of the same named collection one after another, never in parallel.
    /// </summary>
    [Collection("InformationManager")]
    public class OrderingTests : IClassFixture<OrderingServiceFixture>
    {
        /// <summary>
        /// One instance is shared by every test of the class through IClassFixture, so Orders keeps
        /// growing; the tests read the newest entries with Last or Reverse instead of counting.
        /// </summary>
        readonly OrderingServiceStandIn service;

        public OrderingTests(OrderingServiceFixture fixture)
        {
            service = fixture.Service;
        }

        /// <summary>A job with its order item, as the order window leaves it, read back as IOrder.</summary>
        static IOrder OrderOfAJob(string reference)
        {
            IInformationItem orderItem;
            return OrderOfAJob(reference, out orderItem);
        }

        /// <summary>
        /// Tree: root "Sites", company C100, patient P7, device D1, job J1, order "1". The
        /// read-back order's JobGUID and CompanyGUID are never set on the Order object, so the
        /// asserts show they are taken from the order item's ancestors in this tree.
        /// </summary>
        static IOrder OrderOfAJob(string reference, out IInformationItem orderItem)
        {
            var im = InformationManager.GetNewInstance();
            // The inner AddItem with a null parent creates the root item.
            var company = im.AddItem(im.AddItem(null, "Sites", "Sites"), "C100", "Company");
            var job = im.AddItem(im.AddItem(im.AddItem(company, "P7", "Patient"), "D1", "Device"), "J1", "Job");
            orderItem = im.AddItem(job, "1", "Order");
            var order = new Order { Reference = reference, EmailAddress = "lab@example.com", ContactPersonEmail = "tech@example.com", OrderNote = "rush", ShippingDate = new DateTime(2027, 1, 15) };
            order.ShippingAddress = new OrderAddress { AddressLine1 = "4 Mill Lane", City = "Leeds", PostcodeZIP = "LS1 4AB", Country = "UK" };
            // One part with quantity 2; the assert below expects exactly one part in the read-back
            // list.
            order.AddPart(2, "Liner", "size 3");
            order.SetOrderValuesIntoInfoItem(orderItem, im);

            // A fresh Order is read from the item, so the asserts check what the item stores, not
            // the object built above.
            IOrder sent = ReadOrder(orderItem);
            Assert.Equal(job.Guid, sent.JobGUID);
            Assert.Equal(company.Guid, sent.CompanyGUID);
            Assert.Equal("Liner", sent.GetPartsList().Single().ArticleName);
            return sent;
        }

        static IOrder ReadOrder(IInformationItem orderItem)
        {
            IOrder order = new Order();
            order.GetOrderValuesFromInfoItem(orderItem);
            return order;
        }

        /// <summary>The order file as OrderSending exports it for the ordering service or the e-mail.</summary>
        static string ExportOrder(IInformationItem orderItem, string file)
        {
            // Each pair is split at '/', so "Job/Order" gives parent type "Job" and child type
            // "Order" for AddParentChildExclusion.
            var export = new DS6DataExportDS { IncludeOrderData = true, ExportValidChildrenOfParentItems = true };
            foreach (var pair in new[] { "Companies/Company", "Company/Patient", "Patient/Device", "Device/Job", "Job/Order" })
                export.AddParentChildExclusion(pair.Split('/')[0], pair.Split('/')[1]);
            export.Serialize(orderItem, file, true);
            return file;
        }

        static OrderContent ContentOf(IOrder order)
        {
            // Bd6Data is the UTF-8 text "bd6 of " plus the reference. The FabServiceHandler test
            // checks exactly those bytes, while the stream test replaces them with a real export.
            return new OrderContent
            {
                FileName = order.Reference + ".bd6", Bd6Data = Encoding.UTF8.GetBytes("bd6 of " + order.Reference),
                EmailAddress = order.EmailAddress, ContactPersonEmail = order.ContactPersonEmail, Reference = order.Reference,
                OrderNote = order.OrderNote, OrderGuid = order.Guid, ShippingAddress = order.ShippingAddress, ShippingDate = order.ShippingDate
            };
        }

        [Fact]
        public void OrderOfAJobIsSentToTheOrderingService()
        {
            IInformationItem orderItem;
            IOrder order = OrderOfAJob("C100_J1-X1", out orderItem);
            // The Guid in the file name keeps parallel or repeated runs from sharing one temp
            // file.
            string file = ExportOrder(orderItem, Path.Combine(Path.GetTempPath(), "C100_J1-X1_" + Guid.NewGuid().ToString("N") + ".bd6"));
            OrderContent content = ContentOf(order);
            content.Bd6Data = File.ReadAllBytes(file);
            // The address comes from the config file, so this also checks that the fixture's file
            // is the one being read.
            var client = new OrderingServiceHandler(OrderingServiceConfig.OrderingServiceAddress());

            Assert.Equal("success", client.CheckService());
            Assert.True(client.SendOrderToServiceViaStream(content, null));

            // The newest entry is this test's order, since the shared service may already hold
            // orders from other tests.
            ReceivedOrder received = service.Orders.Last();
            Assert.Equal("C100_J1-X1", received.Reference);
            Assert.Equal("lab@example.com", received.EmailAddress);
            Assert.Equal(order.Guid.ToString(), received.OrderGuid);
            Assert.True(File.Exists(received.Path));
            // The received bytes overwrite the export file; deserialising them then proves the
            // bytes arrived unchanged. Single() expects exactly one top-level item back.
            File.WriteAllBytes(file, received.Data);
            IInformationItem orderBack = new DS6DataExportDS().Deserialize(file, true, DS6DataImportTools.DetermineObFileType(file).ToString()).Single();
            File.Delete(file);
            Assert.Equal("C100_J1-X1", orderBack.GetValueAsString("Reference"));
            Assert.Equal("4 Mill Lane", orderBack.GetValueAsString("AddressLine1"));
        }

        [Fact]
        public void OrderThatCannotBeSentIsKeptInTheFailedOrdersFolderAndResentFromThere()
        {
            // A random reference gives a unique file name in the shared FailedOrderFolder, so
            // other orders stored there are not touched.
            string reference = "R" + Guid.NewGuid().ToString("N");
            OrderContent content = ContentOf(OrderOfAJob(reference));
            // No service is expected to listen on port 1 of the loopback address, so the send
            // fails.
            var unreachable = new OrderingServiceHandler("http://127.0.0.1:1/");
            bool sent = unreachable.SendOrderToServiceViaStream(content, null);
            Assert.False(sent);
            unreachable.Order = content;
            // StoreOrderAsFile takes the order from the Order property, so that property is set
            // first. With false it writes the reference plus ".order" into FailedOrderFolder.
            unreachable.StoreOrderAsFile(sent);

            string file = Path.Combine(RalleRexUtils.FailedOrderFolder, reference + ".order");
            try
            {
                Assert.Contains(file, Directory.GetFiles(RalleRexUtils.FailedOrderFolder, "*.order"));

                service.Available = false;
                // With the service unavailable, the resend must report failure.
                Assert.False(new OrderingServiceHandler(OrderingServiceConfig.OrderingServiceAddress()).ResendOrderToService(file));
                service.Available = true;
                var client = new OrderingServiceHandler(OrderingServiceConfig.OrderingServiceAddress());
                Assert.True(client.ResendOrderToService(file));
                Assert.Equal(content.OrderGuid.ToString(), service.Orders.Last().OrderGuid);

                // No Order is assigned to this client, yet the file is expected to be gone. The
                // test therefore relies on ResendOrderToService leaving the order it read on the
                // handler, so that StoreOrderAsFile(true) removes its file.
                client.StoreOrderAsFile(true);
                Assert.False(File.Exists(file));
            }
            finally
            {
                // Reset even on failure, because the shared service would otherwise refuse every
                // later test.
                service.Available = true;
                File.Delete(file);
            }
        }

        [Fact]
        public void SecondServiceGetsTheUsersOrderAndItsFile()
        {
            OrderContent content = ContentOf(OrderOfAJob("C100_J1-X2"));
            // Uses BaseAddress directly, not the config file.
            Assert.True(new FabServiceHandler(service.BaseAddress).SendOrderToService(content, null));

            // The handler makes two calls: orders[0] is the newest (the created order) and
            // orders[1] the upload before it. The shared BatchId ties them together.
            var orders = service.Orders.Reverse().Take(2).ToList();
            ReceivedOrder created = orders[0], upload = orders[1];
            // Fields are renamed by the handler: Reference becomes OrderNumber, AddressLine1
            // becomes Address1, PostcodeZIP becomes ZipCode.
            Assert.Equal("C100_J1-X2", created.Fields["OrderNumber"]);
            Assert.Equal("4 Mill Lane", created.Fields["Address1"]);
            Assert.Equal("LS1 4AB", created.Fields["ZipCode"]);
            Assert.Equal("Leeds", created.Fields["City"]);
            Assert.Equal(upload.BatchId, created.BatchId);
            Assert.Equal("bd6 of C100_J1-X2", Encoding.UTF8.GetString(upload.Data));
        }

        [Fact]
        public void OrderIsEmailedWithItsFileThroughTheMailProgramAndReplyWithoutAnAddressIsRefused()
        {
            // the mail program's outbox (MAPI_OUTBOX, read by the stand-in behind mapi32)
            string outbox = Path.Combine(Path.GetTempPath(), "MapiOutbox" + Guid.NewGuid().ToString("N"));
            // The variable is process-wide and is cleared in finally, so later tests do not write
            // into this outbox.
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            string file = Path.Combine(Path.GetTempPath(), "C100_J1-X3_" + Guid.NewGuid().ToString("N") + ".bd6");
            try
            {
                var reply = new EmailReplyObject { Type = EmailReplyRequestType.Forward, OrderID = "C100_J1-X3", Note = "please make", EmailAddress = "" };
                // A reply with an empty address is refused before anything reaches the mail
                // program; the outbox directory is never created.
                Assert.False(OrderSending.EmailReply(reply, null));
                Assert.False(Directory.Exists(outbox));

                // SendOrder's MAPI step, EmailOrder, hands the exported file to the mail program (SendOrder itself shows WPF windows)
                IInformationItem orderItem;
                IOrder order = OrderOfAJob("C100_J1-X3", out orderItem);
                order.ContactPersonFirstName = "Tom";
                order.CCEmailAddress = "office@example.com";
                ExportOrder(orderItem, file);
                var emailOrder = typeof(OrderSending).GetMethod("EmailOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // with an empty contact first name nothing reaches the mail program, so the order is not reported as sent
                order.ContactPersonFirstName = "";
                // Arguments are the order, the export's folder and its file name; false with no
                // outbox means the empty first name stopped the mail.
                Assert.False((bool)emailOrder.Invoke(new OrderSending(null), new object[] { order, Path.GetDirectoryName(file), Path.GetFileName(file) }));
                Assert.False(Directory.Exists(outbox));
                order.ContactPersonFirstName = "Tom";
                Assert.True((bool)emailOrder.Invoke(new OrderSending(null), new object[] { order, Path.GetDirectoryName(file), Path.GetFileName(file) }));
                // Deleting the export here proves the mail program keeps its own copy of the
                // attachment, which is read back below.
                File.Delete(file);

                // Exactly one mail folder is expected, so neither refused attempt left a message
                // behind.
                string mail = Directory.GetDirectories(outbox).Single();
                // Subject is "Order Ref " plus the reference, To comes from EmailAddress, Cc from
                // CCEmailAddress, and after the blank line the body is the OrderNote.
                Assert.Equal(new[] { "Subject: Order Ref C100_J1-X3", "To: lab@example.com", "Cc: office@example.com", "Attachment: " + Path.GetFileName(file), "", "rush" },
                    File.ReadAllLines(Path.Combine(mail, "message.txt")));
                // The variable now points at the outbox copy, so the finally block deletes that
                // copy.
                file = Path.Combine(mail, Path.GetFileName(file));
                IInformationItem orderBack = new DS6DataExportDS().Deserialize(file, true, DS6DataImportTools.DetermineObFileType(file).ToString()).Single();
                Assert.Equal("C100_J1-X3", orderBack.GetValueAsString("Reference"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MAPI_OUTBOX", null);
                File.Delete(file);
                if (Directory.Exists(outbox)) Directory.Delete(outbox, true);
            }
        }
    }
}
