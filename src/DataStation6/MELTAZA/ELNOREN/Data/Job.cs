/*
 * Presents a job record held in an underlying information item as typed properties, reading order
 * and note details from its child items. Each order and note property runs a fresh
 * FindMatchingItems query on every read, so nothing is cached and results follow the current
 * children of the item. Most order properties need exactly one "Order" child and fall back to null
 * or false when there are none or several. Date-based flags count a date as set only when it is
 * later than MinValueSqlServer().
 */
using System;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Data
{
    public class Job : InformationItemFillable, IJob
    {
        /// <summary>
        /// Builds an empty Job and fills it from the given item through the inherited
        /// FromInformationItem, using its default arguments.
        /// </summary>
        public static Job CreateFromInformationItem(IInformationItem sourceInformationItem)
        {
            Job newJob = new Job();
            newJob.FromInformationItem(sourceInformationItem);
            return newJob;
        }

        /// <summary>
        /// Produces text such as "Job: 42" from the type name and the ID.
        /// </summary>
        public override string ToString()
        {
            return this.InformationItemTypeName + ": " + this.ID;
        }


        protected override string InformationItemTypeName
        {
            get { return "Job"; }
        }

        /// <summary>
        /// Reads DateTime.MinValue when the value has not been stored.
        /// </summary>
        public DateTime InitialCreationDate
        {
            get { return (DateTime)GetInformationItemValue("InitialCreationDate", DateTime.MinValue); }
            set { SetInformationItemValue("InitialCreationDate", value); }
        }

        /// <summary>
        /// Returns null when there is no backing item, when the job has zero or several "Order"
        /// children, or when the single order has no OrderNote value.
        /// </summary>
        public string OrderNote
        {
            get
            {
                string orderNote = null;

                if (null != this.InformationItem)
                {
                    var orderItems = this.InformationItem.FindMatchingItems(null, "Order", false);
                    if (null != orderItems && orderItems.Count == 1)
                    {
                        orderNote = orderItems[0].GetValueAsString("OrderNote", null);
                    }
                }

                return orderNote;
            }
        }

        /// <summary>
        /// Unlike the other order properties, this one checks every "Order" child and becomes true
        /// as soon as any one of them has a DateSent later than MinValueSqlServer().
        /// </summary>
        public bool HasSentOrder
        {
            get
            {
                bool hasSentOrder = false;

                if (null != this.InformationItem)
                {
                    var orderItems = this.InformationItem.FindMatchingItems(null, "Order", false);
                    foreach (var orderItem in orderItems)
                    {
                        // A missing DateSent falls back to DateTime.MinValue, which can never be
                        // later than another DateTime, so an order with no sent date counts as not
                        // sent.
                        DateTime dateSent = orderItem.GetValueAsDateTime("DateSent", DateTime.MinValue);
                        if (dateSent > dateSent.MinValueSqlServer())
                        {
                            hasSentOrder = true;
                            break;
                        }
                    }
                }

                return hasSentOrder;
            }
        }

        /// <summary>
        /// Gives the Reference of the single "Order" child, or null with zero or several orders.
        /// </summary>
        public string OrderReference
        {
            get
            {
                string orderReference = null;
                if (null != this.InformationItem)
                {
                    var orderItems = this.InformationItem.FindMatchingItems(null, "Order", false);
                    if (null != orderItems && orderItems.Count == 1)
                    {
                        orderReference = orderItems[0].GetValueAsString("Reference", null);
                    }
                }
                return orderReference;
            }
        }

        /// <summary>
        /// True only when exactly one "Order" child exists and its DateClosed is later than
        /// MinValueSqlServer(); a missing date reads as DateTime.MinValue and so gives false.
        /// </summary>
        public bool OrderClosed
        {
            get
            {
                bool orderClosed = false;

                if (null != this.InformationItem)
                {
                    var orderItems = this.InformationItem.FindMatchingItems(null, "Order", false);
                    if (null != orderItems && orderItems.Count == 1)
                    {
                        DateTime dateClosed = orderItems[0].GetValueAsDateTime("DateClosed", DateTime.MinValue);
                        if (dateClosed > dateClosed.MinValueSqlServer())
                        {
                            orderClosed = true;
                        }
                    }
                }
                return orderClosed;
            }
        }

        /// <summary>
        /// Uses the same single-order rule as OrderClosed, applied to ManufactureDate.
        /// </summary>
        public bool OrderManufactured
        {
            get
            {
                bool orderManufactured = false;

                if (null != this.InformationItem)
                {
                    var orderItems = this.InformationItem.FindMatchingItems(null, "Order", false);
                    if (null != orderItems && orderItems.Count == 1)
                    {
                        DateTime manufactureDate = orderItems[0].GetValueAsDateTime("ManufactureDate", DateTime.MinValue);
                        if (manufactureDate > manufactureDate.MinValueSqlServer())
                        {
                            orderManufactured = true;
                        }
                    }
                }
                return orderManufactured;
            }
        }

        /// <summary>
        /// Uses the ID of the single "Order" child item, not a stored field, so with zero or
        /// several orders the result is null.
        /// </summary>
        public string ProductionID
        {
            get
            {
                string productionId = null;

                if (null != this.InformationItem)
                {
                    var orderItems = this.InformationItem.FindMatchingItems(null, "Order", false);
                    if (null != orderItems && orderItems.Count == 1)
                    {
                        productionId = orderItems[0].ID;
                    }
                }
                return productionId;
            }
        }

        /// <summary>
        /// Inherits the OrderNote rules, so two "Order" children make this false even if both hold
        /// notes.
        /// </summary>
        public bool HasOrderNote
        {
            get { return null != this.OrderNote; }
        }

        /// <summary>
        /// Counts every "Note" child, deleted ones included; NotDeletedNotesCount leaves the
        /// deleted ones out.
        /// </summary>
        public bool HasNotes
        {
            get
            {
                var noteItems = InformationItem.FindMatchingItems(null, "Note", false);

                if (noteItems.Count > 0) 
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A note without an IsDeleted value is read as false and is therefore counted; for
        /// example, three notes with one flagged deleted give 2.
        /// </summary>
        public int NotDeletedNotesCount
        {
            get
            {
                int count = 0;
                var noteItems = InformationItem.FindMatchingItems(null, "Note", false);

                foreach (IInformationItem item in noteItems)
                {
                    if (! item.GetValueAsBool("IsDeleted", false) )
                    {
                        count++;
                    }

                }
                return count;
            }
        }


    }
}
