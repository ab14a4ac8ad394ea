/*
 * Event payload for fetching a text by numeric ID. Both parameterised constructors chain to the
 * parameterless one first, so the baseline is ID -1 and an empty TransText, and then they
 * overwrite what they receive.
 */
using System;

namespace MELTAZA.ELNOREN.Applications
{
    public class GetTranslationEventArgs : EventArgs
    {
        private string transText;
        private int textID;

        public GetTranslationEventArgs( int textID, string defaultText ) : this()
        {
            this.textID = textID;
            this.transText = defaultText;
        }

        /// <summary>
        /// TransText stays string.Empty here because the chained constructor already set it.
        /// </summary>
        public GetTranslationEventArgs( int textID ) : this()
        {
            this.textID = textID;
        }

        public GetTranslationEventArgs()
        {
            this.textID = -1;
            this.transText = string.Empty;
        }

        public string TransText
        {
            get
            {
                return transText;
            }

            set
            {
                transText = value;
            }
        }

        public int TextID
        {
            get
            {
                return textID;
            }

            set
            {
                textID = value;
            }
        }
    }
}
