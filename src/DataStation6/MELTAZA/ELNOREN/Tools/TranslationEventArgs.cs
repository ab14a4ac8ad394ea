using System;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Arguements for a translation event
    /// </summary>
    public class TranslationEventArgs : EventArgs
    {
        public TranslationEventArgs()
        {
            // -1 marks that no text ID has been set. Text starts empty until a handler fills it
            // in.
            this.TextID = -1;
            this.DefaultText = string.Empty;
            this.Text = string.Empty;
        }

        /// <summary>
        /// Chaining to the parameterless constructor leaves Text as empty rather than null.
        /// </summary>
        public TranslationEventArgs(int textID, string defaultText)
            : this()
        {
            this.TextID = textID;
            this.DefaultText = defaultText;
        }

        /// <summary>
        /// The ID being requested
        /// </summary>
        public int TextID { get; set; }

        /// <summary>
        /// The default text to used if no TextID is found.
        /// </summary>
        public string DefaultText { get; set; }

        /// <summary>
        /// The return value having been looked up.
        /// </summary>
        public string Text { get; set; }
    }
}
