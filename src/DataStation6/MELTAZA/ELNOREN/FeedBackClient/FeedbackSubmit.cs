/*
 * Submits one piece of feedback. Submit stamps the data with the current time and a new GUID and
 * converts it to a FeedbackItem. It then sends the item through a fresh FeedbackServiceData
 * initialized from a config file under the common application data folder.
 */
using System;
using FeedbackDetails;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public class FeedbackSubmit
    {
        #region Methods

        #region Public Methods

        public string Submit(string clientId, IFeedbackData feedbackData)
        {
            string result = string.Empty;
            // Null data sends nothing and returns an empty string. Otherwise the input object
            // itself is modified, and an encryption failure during conversion propagates to the
            // caller.
            if (feedbackData != null)
            {
                feedbackData.DateSubmitted = DateTime.Now;
                feedbackData.FeedbackItemGuid = Guid.NewGuid();
                var item = FeedbackDataTools.FeedbackDataToFeedbackItem(feedbackData);
                result = SendFeedback(clientId, item);
            }
            return result;
        }

        private string SendFeedback(string clientId, WCFServiceWebRole1.FeedbackItem item)
        {
            FeedbackServiceData ws = new FeedbackServiceData();
            string fileName = ServiceConfig();
            ws.InitService(fileName);
            return ws.SendItem(clientId, item);
        }
        #endregion

        #region Support Methods
        private static string ServiceConfig()
        {
            string fileName = "FeedBackService.config";
            return System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EvvoDor\DataStation\" + fileName);
        }

        #endregion

        #endregion
    }
}
