namespace MELTAZA.ELNOREN.Tools.Undo
{
    public class ComboValidateCommand : UndoableCommand
    {
        /// <summary>
        /// Holds the combo and the selection it had when focus was last gained.
        /// </summary>
        OBComboBox validatedCombo;
        object prevSelectedItem;
        object prevSelectedValue;
        object selectedItem;

        public ComboValidateCommand(OBComboBox combo)
        {
            validatedCombo = combo;
            prevSelectedItem = combo.PreviousSelectedItem;
            prevSelectedValue = combo.PreviousSelectedValue;
            selectedItem = combo.SelectedItem;
            // Reference comparison: an unchanged selection turns undo off, so the command never
            // enters history.
            if (prevSelectedItem == combo.SelectedItem) { AllowUndo = false; }
        }

        /// <summary>
        /// The edit has already happened when the command is made; run again by a redo, it puts
        /// the new selection back.
        /// </summary>
        public override void Execute()
        {
            validatedCombo.SelectedItem = selectedItem;
        }

        /// <summary>
        /// Restores only the item; prevSelectedValue is stored here but not used on undo.
        /// </summary>
        public override void Undo()
        {
            validatedCombo.SelectedItem = prevSelectedItem;
            if (validatedCombo.CanFocus)
            {
                validatedCombo.Focus();
            }
        }        
    }
}
