using System.Collections.Generic;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.GalleRo
{
    public class LogonComboBox : ComboBox
    {
        private int _maxLength;
        #region Constructor

        public LogonComboBox() : base()
        {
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
                if (_maxLength > 0)
                {
                    System.Windows.Automation.Peers.ComboBoxAutomationPeer com = new System.Windows.Automation.Peers.ComboBoxAutomationPeer(this);
                    List<System.Windows.Automation.Peers.AutomationPeer> lst = com.GetChildren();
                    if (lst != null && lst.Count == 1)
                    {
                        if (lst[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer)
                        {
                            ((System.Windows.Controls.TextBox) ((System.Windows.Automation.Peers.TextBoxAutomationPeer) lst[0]).Owner).MaxLength = _maxLength;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
