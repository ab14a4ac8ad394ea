/*
 * Holds an order in memory and copies it to and from an information item.
 * GetOrderValuesFromInfoItem overwrites every field from named item values, falling back to empty
 * strings, false and DateTime.MinValue. It takes the four linked GUIDs from ancestors in the tree
 * when they exist, and rebuilds the parts list from "OrderLine" sub-items.
 * SetOrderValuesIntoInfoItem writes the same value names back and matches parts to sub-items by
 * Guid, so a part read from the item updates its own line while a new part creates one.
 */
using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data.Models;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// An order of a job. Its values live on an "Order" information item: the delivery address is
    /// held flat on the item (AddressLine1, City, ...) and every part is an "OrderLine" sub-item.
    /// </summary>
    public class Order : IOrder
    {
        /// <summary>
        /// Filled by AddPart, or replaced wholesale by GetOrderValuesFromInfoItem;
        /// SetOrderValuesIntoInfoItem writes whatever it holds at that moment.
        /// </summary>
        private readonly List<IOrderPartsListItem> parts = new List<IOrderPartsListItem>();

        public Order()
        {
            // A new order gets a fresh Guid and the current local time; GetOrderValuesFromInfoItem
            // later replaces both with the item's values.
            Guid = Guid.NewGuid();
            OrderCreationDate = DateTime.Now;
            // Starts non-null so callers can fill it field by field; it can still be set to null,
            // which SetOrderValuesIntoInfoItem checks for.
            ShippingAddress = new OrderAddress();
        }

        public Guid Guid { get; set; }
        public string Reference { get; set; }
        public string OrderGroupID { get; set; }
        public string ProductionID { get; set; }
        public string OrderedByApp { get; set; }

        public string EmailAddress { get; set; }
        public string CCEmailAddress { get; set; }
        public bool SentByFax { get; set; }
        public string ContactPersonFirstName { get; set; }
        public string ContactPersonLastName { get; set; }
        public string ContactPersonEmail { get; set; }
        public string ForwardingContactPersonEmail { get; set; }
        public OrderAddress ShippingAddress { get; set; }
        public bool CompleteDelivery { get; set; }
        public string OrderNote { get; set; }

        public DateTime OrderCreationDate { get; set; }
        public DateTime ShippingDate { get; set; }
        public DateTime PromisedDate { get; set; }
        public DateTime DateSent { get; set; }
        public DateTime DateForwarded { get; set; }
        public DateTime DateClosed { get; set; }

        public bool IsClosed
        {
            // DateClosed is DateTime.MinValue when the item has no DateClosed value, so an order
            // reads as closed only once a real date is stored.
            get { return DateClosed > DateTime.MinValue; }
        }

        public string JobName { get; set; }
        public string DeviceID { get; set; }
        public string PatientID { get; set; }
        public string CompanyID { get; set; }
        public Guid JobGUID { get; set; }
        public Guid DeviceGUID { get; set; }
        public Guid PatientGUID { get; set; }
        public Guid CompanyGUID { get; set; }

        /// <summary>
        /// Unless the part's Guid already names a sub-item of the order's item,
        /// SetOrderValuesIntoInfoItem adds a new OrderLine for it.
        /// </summary>
        public void AddPart(int quantity, string articleName, string articleDescription)
        {
            parts.Add(new OrderPartsListItem(quantity, articleName, articleDescription));
        }

        /// <summary>
        /// Returns the live list, not a copy, so adding to or removing from it changes what
        /// SetOrderValuesIntoInfoItem writes.
        /// </summary>
        public IList<IOrderPartsListItem> GetPartsList()
        {
            return parts;
        }

        /// <summary>
        /// Reads the order from its information item; the job, device, patient and company come
        /// from the item's ancestors where it sits in the tree.
        /// </summary>
        public void GetOrderValuesFromInfoItem(IInformationItem orderInfoItem)
        {
            // With a null item every field stays as it was, including the constructor's fresh Guid
            // and creation date.
            if (orderInfoItem == null)
            {
                return;
            }

            // Taking the item's Guid ties this object to that item.
            Guid = orderInfoItem.Guid;
            Reference = orderInfoItem.GetValueAsString("Reference", string.Empty);
            OrderGroupID = orderInfoItem.GetValueAsString("OrderGroupID", string.Empty);
            ProductionID = orderInfoItem.GetValueAsString("ProductionID", string.Empty);
            OrderedByApp = orderInfoItem.GetValueAsString("OrderedByApp", string.Empty);
            EmailAddress = orderInfoItem.GetValueAsString("EmailAddress", string.Empty);
            CCEmailAddress = orderInfoItem.GetValueAsString("CCEmailAddress", string.Empty);
            SentByFax = orderInfoItem.GetValueAsBool("SentByFax", false);
            ContactPersonFirstName = orderInfoItem.GetValueAsString("ContactPersonFirstName", string.Empty);
            ContactPersonLastName = orderInfoItem.GetValueAsString("ContactPersonLastName", string.Empty);
            ContactPersonEmail = orderInfoItem.GetValueAsString("ContactPersonEmail", string.Empty);
            ForwardingContactPersonEmail = orderInfoItem.GetValueAsString("ForwardingContactPersonEmail", string.Empty);
            CompleteDelivery = orderInfoItem.GetValueAsBool("CompleteDelivery", false);
            OrderNote = orderInfoItem.GetValueAsString("OrderNote", string.Empty);
            // A new address object replaces the old one, so an OrderAddress a caller held from
            // before keeps its old values; absent lines read as empty strings, which
            // OrderAddress.ToString skips.
            ShippingAddress = new OrderAddress
            {
                ContactName = orderInfoItem.GetValueAsString("ContactName", string.Empty),
                AddressLine1 = orderInfoItem.GetValueAsString("AddressLine1", string.Empty),
                AddressLine2 = orderInfoItem.GetValueAsString("AddressLine2", string.Empty),
                City = orderInfoItem.GetValueAsString("City", string.Empty),
                StateCounty = orderInfoItem.GetValueAsString("StateCounty", string.Empty),
                PostcodeZIP = orderInfoItem.GetValueAsString("PostcodeZIP", string.Empty),
                Country = orderInfoItem.GetValueAsString("Country", string.Empty)
            };

            // Missing dates come back as DateTime.MinValue, the value IsClosed treats as open;
            // OrderCreationDate also falls back to MinValue rather than keeping the constructor's
            // time.
            OrderCreationDate = orderInfoItem.GetValueAsDateTime("OrderCreationDate", DateTime.MinValue);
            ShippingDate = orderInfoItem.GetValueAsDateTime("ShippingDate", DateTime.MinValue);
            PromisedDate = orderInfoItem.GetValueAsDateTime("PromisedDate", DateTime.MinValue);
            DateSent = orderInfoItem.GetValueAsDateTime("DateSent", DateTime.MinValue);
            DateForwarded = orderInfoItem.GetValueAsDateTime("DateForwarded", DateTime.MinValue);
            DateClosed = orderInfoItem.GetValueAsDateTime("DateClosed", DateTime.MinValue);

            JobName = orderInfoItem.GetValueAsString("JobName", string.Empty);
            DeviceID = orderInfoItem.GetValueAsString("DeviceID", string.Empty);
            PatientID = orderInfoItem.GetValueAsString("PatientID", string.Empty);
            CompanyID = orderInfoItem.GetValueAsString("CompanyID", string.Empty);
            // The ancestor's Guid wins over the stored value. The stored JobGUID and the like are
            // used only when no ancestor of that type is found, and Guid.Empty when neither
            // exists; the names and IDs above come only from the item itself.
            JobGUID = AncestorGuid(orderInfoItem, "Job", "JobGUID");
            DeviceGUID = AncestorGuid(orderInfoItem, "Device", "DeviceGUID");
            PatientGUID = AncestorGuid(orderInfoItem, "Patient", "PatientGUID");
            CompanyGUID = AncestorGuid(orderInfoItem, "Company", "CompanyGUID");

            // Clearing first makes the read a full replacement, so parts added with AddPart before
            // the call are dropped. Each OrderLine sub-item becomes one part carrying the line's
            // Guid, which lets a later write update that same line; a missing Quantity reads as 0.
            parts.Clear();
            foreach (IInformationItem line in orderInfoItem.FindMatchingItems(null, "OrderLine", false))
            {
                OrderPartsListItem part = new OrderPartsListItem(line.GetValueAsInt("Quantity", 0), line.GetValueAsString("ArticleName", string.Empty), line.GetValueAsString("ArticleDescription", string.Empty));
                part.Guid = line.Guid;
                parts.Add(part);
            }
        }

        /// <summary>
        /// Writes the order into its information item; parts not yet on the item are added as
        /// "OrderLine" sub-items. A null item is left alone.
        /// </summary>
        public void SetOrderValuesIntoInfoItem(IInformationItem orderInfoItem, IInformationManager informationManager)
        {
            if (orderInfoItem == null)
            {
                return;
            }

            orderInfoItem.SetValue("Reference", Reference);
            orderInfoItem.SetValue("OrderGroupID", OrderGroupID);
            orderInfoItem.SetValue("ProductionID", ProductionID);
            orderInfoItem.SetValue("OrderedByApp", OrderedByApp);
            orderInfoItem.SetValue("EmailAddress", EmailAddress);
            orderInfoItem.SetValue("CCEmailAddress", CCEmailAddress);
            orderInfoItem.SetValue("SentByFax", SentByFax);
            orderInfoItem.SetValue("ContactPersonFirstName", ContactPersonFirstName);
            orderInfoItem.SetValue("ContactPersonLastName", ContactPersonLastName);
            orderInfoItem.SetValue("ContactPersonEmail", ContactPersonEmail);
            orderInfoItem.SetValue("ForwardingContactPersonEmail", ForwardingContactPersonEmail);
            orderInfoItem.SetValue("CompleteDelivery", CompleteDelivery);
            orderInfoItem.SetValue("OrderNote", OrderNote);
            // With a null ShippingAddress the address values already on the item are left
            // unchanged rather than cleared.
            if (ShippingAddress != null)
            {
                orderInfoItem.SetValue("ContactName", ShippingAddress.ContactName);
                orderInfoItem.SetValue("AddressLine1", ShippingAddress.AddressLine1);
                orderInfoItem.SetValue("AddressLine2", ShippingAddress.AddressLine2);
                orderInfoItem.SetValue("City", ShippingAddress.City);
                orderInfoItem.SetValue("StateCounty", ShippingAddress.StateCounty);
                orderInfoItem.SetValue("PostcodeZIP", ShippingAddress.PostcodeZIP);
                orderInfoItem.SetValue("Country", ShippingAddress.Country);
            }

            // Dates are written even when they are DateTime.MinValue, so an unset DateClosed is
            // stored as the value that reads back as open.
            orderInfoItem.SetValue("OrderCreationDate", OrderCreationDate);
            orderInfoItem.SetValue("ShippingDate", ShippingDate);
            orderInfoItem.SetValue("PromisedDate", PromisedDate);
            orderInfoItem.SetValue("DateSent", DateSent);
            orderInfoItem.SetValue("DateForwarded", DateForwarded);
            orderInfoItem.SetValue("DateClosed", DateClosed);

            orderInfoItem.SetValue("JobName", JobName);
            orderInfoItem.SetValue("DeviceID", DeviceID);
            orderInfoItem.SetValue("PatientID", PatientID);
            orderInfoItem.SetValue("CompanyID", CompanyID);
            // These come from the fields, while reading prefers ancestors, so an order read and
            // written back stores the ancestor GUIDs on its item.
            orderInfoItem.SetValue("JobGUID", JobGUID);
            orderInfoItem.SetValue("DeviceGUID", DeviceGUID);
            orderInfoItem.SetValue("PatientGUID", PatientGUID);
            orderInfoItem.SetValue("CompanyGUID", CompanyGUID);

            // Only parts in the list are written; OrderLine sub-items with no matching part stay
            // on the item.
            foreach (IOrderPartsListItem part in parts)
            {
                // A Guid.Empty part skips the lookup, because it has no line yet.
                IInformationItem line = part.Guid == Guid.Empty ? null : orderInfoItem.GetItem(part.Guid, false);
                // When no line is found and a manager is given, a new OrderLine named after the
                // article is added and its Guid stored on the part, so a second write updates that
                // line instead of adding another. Without a manager such a part is not written.
                if (line == null && informationManager != null)
                {
                    line = informationManager.AddItem(orderInfoItem, part.ArticleName, "OrderLine");
                    part.Guid = line.Guid;
                }
                if (line != null)
                {
                    line.SetValue("Quantity", part.Quantity);
                    line.SetValue("ArticleName", part.ArticleName);
                    line.SetValue("ArticleDescription", part.ArticleDescription);
                }
            }
        }

        /// <summary>
        /// Uses the Guid of whatever ancestor FindAncestorOfType returns for the type, then the
        /// GUID stored under propertyName, then Guid.Empty. For example, an order under a Job item
        /// gets that Job's Guid even if a different JobGUID is stored.
        /// </summary>
        private static Guid AncestorGuid(IInformationItem orderInfoItem, string itemTypeName, string propertyName)
        {
            IInformationItem ancestor = orderInfoItem.FindAncestorOfType(itemTypeName);
            return ancestor != null ? ancestor.Guid : orderInfoItem.GetValueAsGuid(propertyName, Guid.Empty);
        }
    }
}
