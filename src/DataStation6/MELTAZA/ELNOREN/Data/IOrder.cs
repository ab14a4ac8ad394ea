/*
 * Declares an order as plain properties that are read from an "Order" information item and written
 * back to it. The properties cover order references, contact and shipping details, dates, and the
 * Guids and IDs of the order's job, device, patient and company. Parts are added one at a time and
 * read back as a list.
 */
using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data.Models;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An order of a job: the values of an "Order" information item (under its job) held as plain
    /// properties while the order is edited and sent.
    /// </summary>
    public interface IOrder
    {
        Guid Guid { get; set; }
        string Reference { get; set; }
        string OrderGroupID { get; set; }
        string ProductionID { get; set; }
        string OrderedByApp { get; set; }

        /// <summary>
        /// Contact, delivery and note values of the order, with the shipping address held as an
        /// OrderAddress model.
        /// </summary>
        string EmailAddress { get; set; }
        string CCEmailAddress { get; set; }
        bool SentByFax { get; set; }
        string ContactPersonFirstName { get; set; }
        string ContactPersonLastName { get; set; }
        string ContactPersonEmail { get; set; }
        string ForwardingContactPersonEmail { get; set; }
        OrderAddress ShippingAddress { get; set; }
        bool CompleteDelivery { get; set; }
        string OrderNote { get; set; }

        DateTime OrderCreationDate { get; set; }
        DateTime ShippingDate { get; set; }
        DateTime PromisedDate { get; set; }
        DateTime DateSent { get; set; }
        DateTime DateForwarded { get; set; }
        DateTime DateClosed { get; set; }
        /// <summary>
        /// IsClosed has no setter, so it can only be read; the date setters are the only members
        /// here tied to closing.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// Each of job, device, patient and company is held twice, once as a string ID and once as
        /// a Guid.
        /// </summary>
        string JobName { get; set; }
        string DeviceID { get; set; }
        string PatientID { get; set; }
        string CompanyID { get; set; }
        Guid JobGUID { get; set; }
        Guid DeviceGUID { get; set; }
        Guid PatientGUID { get; set; }
        Guid CompanyGUID { get; set; }

        void AddPart(int quantity, string articleName, string articleDescription);
        IList<IOrderPartsListItem> GetPartsList();

        void GetOrderValuesFromInfoItem(IInformationItem orderInfoItem);
        /// <summary>
        /// Unlike the reading method, writing back takes the information manager as well as the
        /// target item.
        /// </summary>
        void SetOrderValuesIntoInfoItem(IInformationItem orderInfoItem, IInformationManager informationManager);
    }
}
