/*
 * Event data for a text lookup by numeric id with a default text. Text starts empty and is
 * settable.
 */
using System;

namespace MELTAZA.ELNOREN.Extensions
{
    public class CalTranslationEventArgs : EventArgs
    {
        public CalTranslationEventArgs()
        {
            TextId = -1;
            DefaultText = String.Empty;
            Text = String.Empty;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Text stays empty and only TextId and
        /// DefaultText change.
        /// </summary>
        public CalTranslationEventArgs(int textId, string defaultText)
            : this()
        {
            TextId = textId;
            DefaultText = defaultText;
        }

        #region Public properties

        public string DefaultText { get; set; }

        public string Text { get; set; }

        public int TextId { get; set; }

        #endregion
    }
}
