/*
 * A combo box that snapshots its selected value, selected item and item list whenever it gains
 * focus or StoreCurrentValue is called. ComboValidateCommand reads these snapshots after an edit
 * to know what to restore on undo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Tools.Undo
{
    public class OBComboBox : ComboBox
    {
        private object prevSelectionValue;
        private object prevSelectionItem;
        private object[] prevObjectCollection;
        public OBComboBox()
        {
        }

        protected override void OnGotFocus(EventArgs e)
        {
            StoreCurrentValue();
            base.OnGotFocus(e);
        }

        public void StoreCurrentValue()
        {
            prevSelectionValue = this.SelectedValue;
            prevSelectionItem = this.SelectedItem;
            // Copying into a new array keeps the snapshot fixed if Items later changes; until the
            // first snapshot all three properties return null.
            prevObjectCollection = new object[this.Items.Count];
            this.Items.CopyTo(prevObjectCollection, 0);
        }

        public object PreviousSelectedItem { get { return prevSelectionItem; } }

        public object PreviousSelectedValue { get { return prevSelectionValue; } }
        
        public object[] PreviousObjectCollection { get { return prevObjectCollection; } }
    }   
}
