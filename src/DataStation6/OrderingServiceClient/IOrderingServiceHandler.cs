/*
 * Contract for an order-sending handler: storing and reloading orders as files, XML conversion, a
 * service check, JSON and streamed uploads, and upload progress notification.
 * OrderingServiceHandler implements it, with its base class supplying the file and serialization
 * members.
 */
using System;
using RalleRex;
using MELTAZA.ELNOREN.Data;

namespace OrderingServiceClient {
    public interface IOrderingServiceHandler {
        OrderContent Order { get; set; }
        string FailedOrderFolder { get;  }
        bool SerializeOrderContent(OrderContent order, string fileName);
        OrderContent DeserializeOrderContent(string fileName);
        void StoreOrderAsFile(bool success);
        void RemoveOrderFile(OrderContent order);
        void StoreOrderAsFile(OrderContent order);
        bool ResendOrderToService(string fullPathFileName);
        bool SendOrderToService(OrderContent orderContent, string fullPathFileName);
        string CheckService();
        bool SendOrderToServiceViaStream(OrderContent orderContent, string fullPathFileName);
        byte[] ObjectToByteArray(OrderContent obj);
        OrderContent ByteArrayToObject(byte[] bytes);
        event EventHandler<FeedbackStreamProgressEventArgs> UploadProgress;
    }
}
