/*
 * Tracks whether text in editable controls differs from its starting value, using a caller-owned
 * dictionary keyed by the control object. A caller registers each control once with
 * TextBoxChangesInit, reports each edit through TextBoxChanges, and asks TextHasChanged whether
 * any entry now differs. Comparison ignores case, so changing only the capitalisation does not
 * count as a change.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Tools
{
    public class OBTextBoxChanged
    {
        public OBTextBoxChanged()
        {
        }

        public OBTextBoxChanged(string originalTxt, string changedTxt)
        {
            this.OriginalText = originalTxt;
            this.ChangedText = changedTxt;
        }

        public string OriginalText { get; set; }

        public string ChangedText { get; set; }

        public bool TextChanged
        {
            get
            {
                bool blnReturn = false;
                // Compare treats two nulls as equal and null as different from any other text; for
                // example "Abc" against "ABC" gives 0, so no change is reported.
                if (string.Compare(this.OriginalText, this.ChangedText, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    blnReturn = true;
                }
                return blnReturn;
            }
        }

        public static void TextBoxChangesInit(Dictionary<object, OBTextBoxChanged> changedText, object box, string originalText)
        {
            if (box != null)
            {
                if (changedText == null)
                {
                    changedText = new Dictionary<object, OBTextBoxChanged>();
                }

                // Registering the same control again keeps its first original text rather than
                // resetting it.
                if (!changedText.ContainsKey(box))
                {
                    // Both texts start equal, so a freshly registered control reports no change
                    // until an edit arrives.
                    OBTextBoxChanged newOBTxtBox = new OBTextBoxChanged(originalText, originalText);
                    changedText.Add(box, newOBTxtBox);
                }
            }
        }

        public static void TextBoxChanges(Dictionary<object, OBTextBoxChanged> changedText, object box, string newText)
        {
            // Edits for controls that were never registered are dropped, so TextBoxChangesInit
            // must run for a control before its edits are tracked.
            if ((box != null) && (changedText != null) && (changedText.ContainsKey(box)))
            {
                changedText[box].ChangedText = newText;
            }
        }

        public static bool TextHasChanged(Dictionary<object, OBTextBoxChanged> changedText)
        {
            bool blnReturn = false;
            if (changedText != null)
            {
                foreach (KeyValuePair<object, OBTextBoxChanged> dp in changedText)
                {
                    OBTextBoxChanged oTxt = dp.Value;
                    if (oTxt != null)
                    {
                        // Stops at the first changed entry; null entries are skipped, and an empty
                        // dictionary gives false.
                        blnReturn = oTxt.TextChanged;
                        if (blnReturn)
                        {
                            break;
                        }
                    }
                }
            }

            return blnReturn;
        }
    }
}
