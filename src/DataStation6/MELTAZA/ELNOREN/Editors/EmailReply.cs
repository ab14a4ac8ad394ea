using System;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The e-mail replies (confirmations) sent back to the sender of an order when it is imported,
    /// manufactured or closed, or when it is forwarded. Their texts and send flags are the
    /// site's custom order defaults (SiteSettings/OrderSettings/CustomOrderDefaults).
    /// </summary>
    public static class EmailReply
    {
        /// <summary>
        /// The custom order defaults item, created with the default values when missing; null only
        /// when there is no site root.
        /// </summary>
        public static IInformationItem GetOrderCustomDefaultRootItem(IInformationManager informationManager)
        {
            IInformationItem siteRoot = informationManager.SiteRootItem;
            if (siteRoot == null)
            {
                return null;
            }

            IInformationItem siteSettings = siteRoot.GetItem("SiteSettings", "SiteLocalisationSettings", false)
                ?? informationManager.AddItem(siteRoot, "SiteSettings", "SiteLocalisationSettings");
            IInformationItem orderSettings = siteSettings.GetItem("OrderSettings", "SiteLocalisationSettings", false)
                ?? informationManager.AddItem(siteSettings, "OrderSettings", "SiteLocalisationSettings");
            IInformationItem customDefaults = orderSettings.GetItem("CustomOrderDefaults", "SiteLocalisationSettings", false);
            if (customDefaults == null)
            {
                customDefaults = informationManager.AddItem(orderSettings, "CustomOrderDefaults", "SiteLocalisationSettings");
                customDefaults.SetValue("EmailConfirmImport", "");
                customDefaults.SetValue("EmailConfirmManufacture", "");
                customDefaults.SetValue("EmailConfirmClosing", "");
                customDefaults.SetValue("EmailConfirmImportSend", true);
                customDefaults.SetValue("EmailConfirmManufacturingSend", true);
                customDefaults.SetValue("EmailConfirmClosingSend", true);
            }
            return customDefaults;
        }

        /// <summary>
        /// The reply of the given kind for an order: to the order's contact (for a forward, to the
        /// forwarding contact), with the site's text for that kind as note, "%reference%" replaced.
        /// </summary>
        public static EmailReplyObject CreateReply(EmailReplyRequestType replyType, IInformationManager informationManager, IOrder order)
        {
            string textName = null;
            switch (replyType)
            {
                case EmailReplyRequestType.Imported:
                    textName = "EmailConfirmImport";
                    break;
                case EmailReplyRequestType.Manufacturing:
                    textName = "EmailConfirmManufacture";
                    break;
                case EmailReplyRequestType.Closing:
                    textName = "EmailConfirmClosing";
                    break;
            }

            string note = order.OrderNote ?? string.Empty;
            IInformationItem customDefaults = textName == null ? null : GetOrderCustomDefaultRootItem(informationManager);
            if (customDefaults != null)
            {
                note = customDefaults.GetValueAsString(textName, string.Empty);
            }

            string emailAddress = order.ContactPersonEmail;
            if (replyType == EmailReplyRequestType.Forward && !string.IsNullOrEmpty(order.ForwardingContactPersonEmail))
            {
                emailAddress = order.ForwardingContactPersonEmail;
            }

            return new EmailReplyObject
            {
                Type = replyType,
                JobName = order.JobName,
                OrderID = order.Reference,
                ContactName = (order.ContactPersonFirstName + " " + order.ContactPersonLastName).Trim(),
                EmailAddress = emailAddress,
                Note = note.Replace("%reference%", order.Reference ?? string.Empty),
                NotSendYet = true,
                SendDate = DateTime.Now
            };
        }
    }
}
