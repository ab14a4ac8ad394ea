/*
 * Holds an order's e-mail, support-contact and delivery-option settings as plain auto-implemented
 * properties with no validation or logic linking them. Callers can read or set each value
 * independently and in any order.
 */
namespace MELTAZA.ELNOREN.Data
{
    public class OrderAddressDetails
    {
        #region public

        /// <summary>
        /// Assigns nothing, so every string property starts as null, the bools as false and
        /// MinProductionTime as 0 until a caller sets them.
        /// </summary>
        public OrderAddressDetails()
        {
            
        }

        public string EmailAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Stored apart from EmailAddress; nothing here keeps the two consistent.
        /// </summary>
        public string EmailAddressAlias
        {
            get;
            set;
        }

        public string EmailCC
        {
            get;
            set;
        }

        public string EmailCCAlias
        {
            get;
            set;
        }
        public string SupportContactName
        {
            get;
            set;
        }

        public string SupportAddress1
        {
            get;
            set;
        }
        public string SupportAddress2
        {
            get;
            set;
        }

        public string SupportAddress3
        {
            get;
            set;
        }
        public string SupportTelephone
        {
            get;
            set;
        }

        public string SupportEmail
        {
            get;
            set;
        }
        public string SupportFax
        {
            get;
            set;
        }
        public bool ShippingDateChooser
        {
            get;
            set;
        }
        public bool PartialDeliveryAllowed
        {
            get;
            set;
        }
        /// <summary>
        /// No range check is applied, so zero or negative values are kept exactly as assigned.
        /// </summary>
        public int MinProductionTime
        {
            get;
            set;
        }
        public bool IsCustom
        {
            get;
            set;
        }

        public bool FaxAllowed
        {
            get;
            set;
        }
        #endregion
    }
}
