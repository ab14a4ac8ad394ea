/*
 * Extends the WPF ComboBox so that its editable text box limits how many characters can be typed.
 * The limit reaches the text box in two ways. When the template is applied, the template part is
 * looked up by name. When MaxLength is set, the control's automation peer children are searched
 * for text box peers.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.GalleRo
{
    public class LogonComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to zero, and only positive values are ever pushed to the text box.
        /// </summary>
        private int _maxLength;
        #region Constructor

        public LogonComboBox() : base()
        {
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The editable text box exists only after the template is applied, so a MaxLength set
            // earlier takes effect here. The "as" cast yields null if the part is missing or is
            // not a TextBox.
            TextBox textBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (textBox != null && _maxLength > 0)
            {
                textBox.MaxLength = _maxLength;
            }
        }
        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                _maxLength = value;
                // A value of zero or less is stored, but any limit already set on the text box
                // stays unchanged.
                if (_maxLength > 0)
                {
                    System.Windows.Automation.Peers.ComboBoxAutomationPeer com = new System.Windows.Automation.Peers.ComboBoxAutomationPeer(this);
                    List<System.Windows.Automation.Peers.AutomationPeer> lst = com.GetChildren();
                    if (lst != null)
                    {
                        foreach (System.Windows.Automation.Peers.AutomationPeer peer in lst)
                        {
                            if (peer is System.Windows.Automation.Peers.TextBoxAutomationPeer)
                            {
                                ((System.Windows.Controls.TextBox) ((System.Windows.Automation.Peers.TextBoxAutomationPeer) peer).Owner).MaxLength = _maxLength;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
