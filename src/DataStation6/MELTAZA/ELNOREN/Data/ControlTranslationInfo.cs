using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// This class is needed because the Translation Extender uses the provider pattern which assigns properties not
    /// to the extender, but rather to the recipient.  This class stores such properties for all of the controls who
    /// are receiving the extended properties.  The Extender class uses a Dictionary to access these properties by the
    /// control as a key, which typically will only be done through the designer.
    /// </summary>
    public class ControlTranslationInfo
    {
        // int.MinValue is used to store a sentry that a translation ID was declared in the designer, but the value is invalid
        private int translationID;
        private string translationDefault = null;
        private string targetControlProperty = "Text";
        private Control targetControl = null;
        private bool summaryTooltipsEnabled = false;
        private EventHandler mouseHoverHandler = null;


        private ToolTip tooltip = null;


        private void ShowTooltip()
        {
            if (TargetControl != null)
            {

                // The tooltip is built once and reused, and every hover shows it again with a
                // fresh SummaryText, so text changed since the last hover appears.
                if (tooltip == null)
                {
                    // Create the tooltip and give it the initial text
                    tooltip = new ToolTip();
                    tooltip.ShowAlways = true;
                    tooltip.IsBalloon = true;
                    tooltip.ToolTipTitle = "Translation Information";
                    // Anchored at the control's centre, e.g. a 200x40 control gets (100, 20), and
                    // shown for 10000 ms.
                    tooltip.Show(SummaryText, TargetControl, targetControl.Width / 2, TargetControl.Height / 2, 10000);
                }

                // Make the tooltip grow with new text after we are initialized
                tooltip.Show(SummaryText, TargetControl, targetControl.Width / 2, TargetControl.Height / 2, 10000);
            }
        }


        public override string ToString()
        {
            return SummaryText;
        }



        #region Public Properties

        public int TranslationID
        {
            get { return translationID; }
            set { translationID = value; }
        }

        public string TranslationDefault
        {
            get { return translationDefault; }
            set { translationDefault = value; }
        }

        public Control TargetControl
        {
            get { return targetControl; }
            set
            {
                // Unattach the event before, and reattach after
                if (SummaryTooltipsEnabled) DetachControlEvents();
                // DetachControlEvents unhooks from TargetControl, so it must run while the old
                // control is still assigned, or the old control keeps calling the hover handler.
                targetControl = value;
                if (SummaryTooltipsEnabled) AttachControlEvents();
            }
        }

        public bool SummaryTooltipsEnabled
        {
            get { return summaryTooltipsEnabled; }
            set
            {
                // Attach only on a false-to-true change, so setting true twice never subscribes
                // the handler twice.
                if (value && !summaryTooltipsEnabled)
                {
                    AttachControlEvents();
                }
                else if (summaryTooltipsEnabled && !value)
                {
                    DetachControlEvents();
                }

                summaryTooltipsEnabled = value;
            }
        }

        private void AttachControlEvents()
        {
            // With no target nothing is hooked; assigning TargetControl later attaches if tooltips
            // are enabled.
            if (TargetControl != null)
            {
                // The delegate is kept so DetachControlEvents removes this same instance.
                mouseHoverHandler = new EventHandler(TargetControl_MouseHover);
                TargetControl.MouseHover += mouseHoverHandler;
            }
        }

        private void DetachControlEvents()
        {
            if (TargetControl != null)
            {
                TargetControl.MouseHover -= mouseHoverHandler;
                mouseHoverHandler = null;
            }
        }

        public string CurrentText
        {
            get
            {
                string rVal = null;
                // Null, not empty, when no control is assigned.
                if (TargetControl != null)
                    rVal = TargetControl.Text;

                return rVal;
            }
        }

        public string SummaryText
        {
            get
            {
                string rVal = "";
                // Without a target the Control line is left out and Current Text ends empty.
                if (TargetControl != null)
                    rVal = "Control: " + TargetControl.Name + System.Environment.NewLine;

                rVal = rVal + "Assigned Translation ID: " + this.TranslationID + System.Environment.NewLine;
                rVal = rVal + "Assigned Translation Default: " + this.TranslationDefault + System.Environment.NewLine;
                rVal = rVal + "Current Text: " + CurrentText;

                return rVal;
            }
        }

        /// <summary>
        /// DefaultValue only tells the designer what to skip when serializing and what Reset
        /// restores, so it must match the "Text" field initializer.
        /// </summary>
        [DefaultValue("Text")]
        public string TargetControlProperty
        {
            get { return targetControlProperty; }
            set { targetControlProperty = value; }
        }
        #endregion

        #region Event Handlers

        private void TargetControl_MouseHover(object sender, EventArgs e)
        {
            ShowTooltip();
        }
        #endregion
    }
}
