/*
 * Converts feedback objects to and from BinaryFormatter data, either as a byte array or as a .dat
 * file in a given folder named after the item's Guid. Writing uses a plain formatter. Both read
 * paths attach the nested binder, so any type outside its fixed set stops deserialization with a
 * SerializationException. SerializationException failures are logged through OBLogger rather than
 * thrown, so callers get null or an empty name and must check for it. The folder overload builds
 * its path with BuildFileName, so a file written for an item can be found again from its Guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FeedbackDetails;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.FeedBackClient
{
    public class FeedbackDataHandling
    {
        #region Methods
        #region Public Methods

        public static string BuildFileName(IFeedbackData feedbackData, string folder)
        {
            // The "N" format gives the Guid as 32 hex digits with no hyphens, so folder C:\fb
            // yields C:\fb\<32 digits>.dat.
            return Path.Combine(folder, string.Format("{0}.dat", feedbackData.FeedbackItemGuid.ToString("N", CultureInfo.InstalledUICulture)));
        }

        public IFeedbackData DeserializeFeedbackData(byte[] feedbackBytes)
        {
            IFeedbackData feedback = null;
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new FeedbackBinder();
            MemoryStream memStream = new MemoryStream();
            // Write leaves the position at the end of the data, so it must be reset to 0 before
            // Deserialize reads from the start.
            memStream.Write(feedbackBytes, 0, feedbackBytes.Length);
            memStream.Position = 0;
            try
            {
                // If the root object does not implement IFeedbackData, the result is null rather
                // than an exception.
                feedback = formatter.Deserialize(memStream) as IFeedbackData;
            }
            catch (SerializationException e)
            {
                OBLogger.WriteOBLog("Deserialize Feedback Data", e.Message);
            }
            finally
            {
                memStream.Close();
            }
            return feedback;
        }

        public IFeedbackData DeserializeFeedbackData(string fileName)
        {
            IFeedbackData feedback = null;
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new FeedbackBinder();
            // FileMode.Open throws if the file does not exist; that exception is outside the try
            // and reaches the caller.
            FileStream fileStream = new FileStream(fileName, FileMode.Open);
            try
            {
                feedback = formatter.Deserialize(fileStream) as IFeedbackData;
            }
            catch (SerializationException e)
            {
                OBLogger.WriteOBLog(string.Format("Deserialize Feedback Data {0}", fileName), e.Message);
            }
            finally
            {
                fileStream.Close();
            }
            return feedback;
        }

        public string SerializeFeedbackData(IFeedbackData feedbackData, string folder)
        {
            string filename = string.Empty;
            // A null item, or an empty or missing folder, returns an empty string and writes
            // nothing.
            if (feedbackData != null && !string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                filename = BuildFileName(feedbackData, folder);
                // The file is written only when FileLoader.DeleteFile returns true. Otherwise the
                // built name is still returned, though nothing was written.
                if (FileLoader.DeleteFile(filename))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    FileStream fileStream = new FileStream(filename, FileMode.Create);
                    try
                    {
                        formatter.Serialize(fileStream, feedbackData);
                    }
                    catch (SerializationException e)
                    {
                        OBLogger.WriteOBLog(string.Format("Serialize Feedback Data {0}", filename), e.Message);
                    }
                    finally
                    {
                        fileStream.Close();
                    }
                }
            }
            return filename;
        }

        public byte[] SerializeFeedbackData(IFeedbackData feedbackData)
        {
            byte[] bytes = null;
            if (feedbackData != null)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream memo = new MemoryStream();
                try
                {
                    formatter.Serialize(memo, feedbackData);
                    // ToArray copies the whole buffer whatever the stream position, so no rewind
                    // is needed here.
                    bytes = memo.ToArray();
                }
                catch (SerializationException e)
                {
                    OBLogger.WriteOBLog("Serialize Feedback Data", e.Message);
                }
                finally
                {
                    memo.Close();
                }
            }
            return bytes;
        }

        #endregion
        #endregion

        /// <summary>
        /// Limits the types read back to those SerializeFeedbackData writes: the feedback, its attachment list and attachments.
        /// </summary>
        private sealed class FeedbackBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes an unresolvable name give null instead of throwing, so it
                // falls through to the exception below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                // The last test admits types declared inside ObservableCollection<T> whose only
                // generic argument is Attachment.
                if (type != null && (type == typeof(FeedbackData) || type == typeof(Attachments) || type == typeof(Attachment) || type == typeof(List<Attachment>) || type == typeof(Guid)
                    || (type.DeclaringType == typeof(ObservableCollection<>) && type.GetGenericArguments().SequenceEqual(new[] { typeof(Attachment) }))))
                    return type;
                throw new SerializationException("Unexpected type in feedback data: " + typeName);
            }
        }
    }
}
