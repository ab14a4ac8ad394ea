/*
 * Builds outgoing feedback objects from user-entered feedback data. FeedbackPrepareForSending
 * makes a copy that keeps only the attachments marked for inclusion. FeedbackDataToFeedbackItem
 * produces the service-side FeedbackItem, turning each included attachment into a keyed entry
 * whose payload is either compressed bytes or an encrypted XML document. The encrypted path goes
 * through EncryptAttachmentData, and its failure aborts the whole conversion with an exception.
 */
using System.Collections.Generic;
using FeedbackDetails;
using MELTAZA.ELNOREN.RenreBex;
using MELTAZA.ELNOREN.Tools;
using WCFServiceWebRole1;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public class FeedbackDataTools
    {

        #region Static Methods
        public static IFeedbackData FeedbackPrepareForSending(IFeedbackData feedbackData)
        {
            // The copy holds the same Attachment objects as the source, not clones. Attachments
            // whose Include is false are skipped.
            IFeedbackData copy = new FeedbackData();
            copy.FeedbackItemGuid = feedbackData.FeedbackItemGuid;
            copy.DateSubmitted = feedbackData.DateSubmitted;
            copy.Description = feedbackData.Description;
            copy.Email = feedbackData.Email;
            copy.EncryptFeedback = feedbackData.EncryptFeedback;
            copy.IsSelected = feedbackData.IsSelected;
            copy.Location = feedbackData.Location;
            copy.UserName = feedbackData.UserName;
            copy.UserPhone = feedbackData.UserPhone;
            foreach (Attachment attachment in feedbackData.Attachments)
            {
                if (attachment.Include)
                {
                    copy.Attachments.Add(attachment);
                }
            }
            return copy;
        }

        /// <summary>
        ///  Convert the feedback data to a FeedbackItem that 
        ///  contains info on the feedback data to send
        /// </summary>
        /// <returns>FeedbackItem</returns>
        public static FeedbackItem FeedbackDataToFeedbackItem(IFeedbackData feedbackData)
        {
            FeedbackItem item = new FeedbackItem
                                    {
                                        DateSubmitted = feedbackData.DateSubmitted,
                                        Description = feedbackData.Description,
                                        FeedbackItemGuid = feedbackData.FeedbackItemGuid.ToString("D"),
                                        Location = feedbackData.Location,
                                        FeedbackItems = new Dictionary<string, FeedbackInformation>(),
                                        EndUser = new FeedbackContact {Email = feedbackData.Email, Name = feedbackData.UserName, Telephone = feedbackData.UserPhone},
                                        EvvoDorUser = new FeedbackContact { Email = string.Empty, Name = string.Empty, Telephone = string.Empty }
                                    };
            if (feedbackData.Attachments.Count > 0)
            {
                int noNameNameCounter = 1;
                foreach (Attachment o in feedbackData.Attachments)
                {
                    if (o.Include)
                    {
                        FeedbackInformation fbinfo = new FeedbackInformation {ValueType = o.Type, FeedbackGuid = item.FeedbackItemGuid, FileExtension = o.FileExtension};
                        // Encrypted attachments carry only the encrypted XML and are not
                        // compressed. Unencrypted ones are compressed, and the compressed bytes
                        // are also written back onto the source attachment.
                        if (feedbackData.EncryptFeedback)
                        {
                            EncryptAttachmentData(fbinfo, o);
                        }
                        else
                        {
                            o.CompressedData = FileLoader.CompressByteArray(o.Data);
                            fbinfo.InfoValue = o.CompressedData;
                        }
                        // determine the key
                        string key;
                        string filename = System.IO.Path.GetFileName(o.FileName);
                        // Keys use the file name without its directory. An empty name, or one
                        // already used, falls back to Item_N, where N counts only the fallbacks.
                        // For example, "a.txt", "d\a.txt" and an unnamed file give "a.txt",
                        // "Item_1" and "Item_2".
                        if (!string.IsNullOrEmpty(filename) && !item.FeedbackItems.ContainsKey(filename))
                        {
                            key = filename;
                        }
                        else
                        {
                            key = string.Format("Item_{0}", noNameNameCounter);
                            noNameNameCounter++;
                        }
                        item.FeedbackItems.Add(key, fbinfo);
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Encrypt full data object
        /// </summary>
        /// <param name="info">xml container</param>
        /// <param name="attachment">containing information about the extra files</param>
        private static void EncryptAttachmentData(FeedbackInformation info, Attachment attachment)
        {
            // Wraps the raw bytes with their type name and file details and serializes them to
            // XML. It then encrypts the FeedbackIssue element with the public key loaded from the
            // service configuration file.
            string dataXml = FeedbackIssue.Serialize(new FeedbackIssue(attachment.Data, attachment.Data.GetType().FullName, attachment.FileName, attachment.FileExtension));
            string keyFile = FileLoader.LoadPublicKey(FileLoader.ServiceConfig());
            XmlElementEncryption xmlEnc = new XmlElementEncryption { XmlData = dataXml, XmlEncKey = keyFile };
            if (xmlEnc.EncryptElement("FeedbackIssue", "Feedback"))
            {
                info.InfoValue = xmlEnc.XmlDocBytes;
            }
            else
            {
                // A failed encryption throws rather than falling back to sending the attachment
                // unencrypted.
                throw new System.InvalidOperationException("Feedback attachment could not be encrypted.");
            }
        }
        #endregion
    }
}
