/*
 * Carries a chapter index, a section index and two button flags as an event payload, all set by
 * the constructor and still writable afterward.
 */
using System;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.OBUIWizard
{
    /// <summary>
    /// Event arguments class to be used by SelectionWizard.
    /// </summary>
    public class SelectionWizardEventArgs : EventArgs 
    {
        /// <summary>
        /// Values are stored unchecked, so negative or out-of-range indices pass straight through.
        /// </summary>
        public SelectionWizardEventArgs(int chapter, int section, bool leftBtn, bool rightBtn)
        {
            Chapter = chapter;
            Section = section;
            // The flags are independent, so assigning the right one first changes nothing.
            RightBtn = rightBtn;
            LeftBtn = leftBtn;
        }


        private int chapter;
        public int Chapter { set { chapter = value; } get { return chapter; } }

        private int section;
        public int Section { get { return section; } set { section = value; } }

        private bool leftBtn;
        public bool LeftBtn { get { return leftBtn; } set { leftBtn = value; } }

        private bool rightBtn;
        public bool RightBtn { get { return rightBtn; } set { rightBtn = value; } }
    }
}
