/*
 * Holds one submitted feedback item: its text, location, submission time, sender contact details
 * and attached files. The interface lets callers work with the record without the concrete class,
 * which keeps everything in auto-properties apart from the lazily created attachment list.
 */
using System;

namespace FeedbackDetails
{
    public interface IFeedbackData
    {
        string ClientId { get; set; }
        bool IsSelected { get; set; }
        bool EncryptFeedback { get; set; }
        DateTime DateSubmitted { get; set; }
        string Description { get; set; }
        string Location { get; set; }
        Guid FeedbackItemGuid { get; set; }
        string Email { get; set; }
        string UserName { get; set; }
        string UserPhone { get; set; }
        /// <summary>
        /// The interface exposes only a getter, so code that uses it can change the list's contents
        /// but cannot swap the list.
        /// </summary>
        Attachments Attachments { get; }
    }

    [System.Serializable]
    public class FeedbackData :IFeedbackData
    {
        public bool EncryptFeedback { get; set; }
        public DateTime DateSubmitted { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public Guid FeedbackItemGuid { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string UserPhone { get; set; }
        private Attachments attachments;
        public Attachments Attachments
        {
            get
            {
                // Created on first read, so the getter never returns null, even after null is
                // assigned.
                if (attachments == null)
                {
                    attachments = new Attachments();
                }
                return attachments;
            }
            set
            {
                attachments = value;
            }
        }
        public bool IsSelected { get; set; }
        public string ClientId { get; set; }
    }
}
