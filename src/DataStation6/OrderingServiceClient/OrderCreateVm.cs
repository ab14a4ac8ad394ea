/*
 * Plain data holder for an order to be created, covering product, patient, delivery date and
 * address, comment and free-text order data, with no behaviour of its own.
 */
using System;

namespace OrderingServiceClient {
    public class OrderCreateVm {
        public int ProductId { get; set; }

        public string PatientId { get; set; }

        public string OrderType { get; set; }

        public string OrderNumber { get; set; }

        public DateTime DeliveryDate { get; set; }

        public string OrderMarking { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Comment { get; set; }

        public string OrderData { get; set; }

        public string BatchId { get; set; }
    }
}
