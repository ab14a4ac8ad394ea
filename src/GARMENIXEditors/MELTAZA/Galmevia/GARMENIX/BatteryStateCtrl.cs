/*
 * Extends the library battery-state control so that it shows a tooltip while the mouse is over it.
 * The tooltip text, the value and the ToolTip component are static, so all instances share them:
 * setting the text or value on one control changes what every instance returns and shows on hover.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MELTAZA.Galmevia.OBUIBatteryState;

namespace MELTAZA.Galmevia.GARMENIX
{
    /// <summary>
    /// customized BatteryStateCtrl with tooltip
    /// </summary>
    [ToolboxItem(false)]
    public class BatteryStateCtrl : MELTAZA.Galmevia.OBUIBatteryState.BatteryStateCtrl
    {
        #region members
        static string _ttText;
        static byte _Value;
        static ToolTip _toolTip = new ToolTip();
        #endregion

        #region properties
        public override string Set_ToolTip
        {
            get
            {
                return BatteryStateCtrl._ttText;
            }
            set
            {
                BatteryStateCtrl._ttText = value;
            }
        }
        public override byte Value
        {
            get
            {
                return BatteryStateCtrl._Value;
            }
            set
            {
                BatteryStateCtrl._Value = value;
                // The shared field changes for every instance, but only this instance's base
                // control is handed the new value.
                base.Value = value;
            }
        }
        #endregion

        #region methods
        protected override void OnMouseEnter(EventArgs e)
        {
            _toolTip.SetToolTip(this, BatteryStateCtrl._ttText);
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            _toolTip.SetToolTip(this, null);
            base.OnMouseLeave(e);
        }
        #endregion
    }
}
