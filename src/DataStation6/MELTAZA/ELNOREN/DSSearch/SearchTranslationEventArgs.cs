/*
 * Event data carrying a text ID and default text, with a settable Text property that starts out
 * empty.
 */
using System;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchTranslationEventArgs : EventArgs
    {
        public SearchTranslationEventArgs()
        {
            // -1 is the ID used when none is supplied. The two-argument constructor chains here,
            // so Text is still empty after it runs.
            TextID = -1;
            DefaultText = String.Empty;
            Text = String.Empty;
        }

        public SearchTranslationEventArgs(int textID, string defaultText)
            : this()
        {
            TextID = textID;
            DefaultText = defaultText;
        }

        public int TextID { get; set; }
        public string DefaultText { get; set; }
        public string Text { get; set; }
    }
}
