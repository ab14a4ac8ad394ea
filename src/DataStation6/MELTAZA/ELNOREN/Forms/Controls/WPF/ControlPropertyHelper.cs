/*
 * Adjusts font weights across a user control's logical tree when its translation language changes.
 * FixFontweights acts only when both fields are set and the wrapper's current language equals the
 * given one. It then collects every logical descendant that reports a FontWeight property and
 * passes each one to SetFontWeights. When setBold is false, Bold and Medium are swapped on each
 * element; when it is true, nothing changes. LanguageUsesBoldFonts gives callers the setBold value
 * for a language.
 */
namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    using MELTAZA.ELNOREN.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public class ControlPropertyHelper
    {
        /// <summary>
        /// Root of the logical tree that FixFontweights walks.
        /// </summary>
        readonly DependencyObject currentUserCtrl;
        readonly ITranslationsBindableWrapper currentUserCtrlTranslations;

        public ControlPropertyHelper(UserControl currentUserControl, ITranslationsBindableWrapper currentUserControlTranslations)
        {
            this.currentUserCtrl = currentUserControl;
            this.currentUserCtrlTranslations = currentUserControlTranslations;
        }

        public ControlPropertyHelper(DependencyObject currentUserControl, ITranslationsBindableWrapper currentUserControlTranslations)
        {
            this.currentUserCtrl = currentUserControl;
            this.currentUserCtrlTranslations = currentUserControlTranslations;
        }

        /// <summary>
        /// Matches on the exact runtime type name, so a subclass of TextBlock or Run falls through
        /// to the Control cast. For elements that are not Controls, that cast throws and is
        /// silently ignored. Weight is a toggle, not a set: Bold becomes Medium and Medium becomes
        /// Bold, so running it twice restores the original weights. Any other weight is left as is.
        /// </summary>
        private void SetFontWeights(bool useBoldFonts, DependencyObject ctrl)
        {

            string WhatTypeIsIt = ctrl.GetType().Name;
            if (WhatTypeIsIt == "TextBlock")
            {
                TextBlock blck = (TextBlock)ctrl;
                if (useBoldFonts == false)
                {
                    if (blck.FontWeight == FontWeights.Bold)
                    {
                        blck.FontWeight = FontWeights.Medium;
                        return;
                    }
                    else if (blck.FontWeight == FontWeights.Medium)
                    {
                        blck.FontWeight = FontWeights.Bold;
                        return;
                    }
                }
                return;
            }

            if (WhatTypeIsIt == "Run")
            {
                Run runblck = (Run)ctrl;
                if (useBoldFonts == false)
                {
                    if (runblck.FontWeight == FontWeights.Bold)
                    {
                        runblck.FontWeight = FontWeights.Medium;
                        return;
                    }
                    else if (runblck.FontWeight == FontWeights.Medium)
                    {
                        runblck.FontWeight = FontWeights.Bold;
                        return;
                    }
                }
                return;
            }

            try
            {
                Control ctrl_InterestingProperties =  (Control)ctrl;
                if (useBoldFonts == false)
                {
                    if (ctrl_InterestingProperties.FontWeight == FontWeights.Bold)
                    {
                        ctrl_InterestingProperties.FontWeight = FontWeights.Medium;
                        return;
                    }
                    else if (ctrl_InterestingProperties.FontWeight == FontWeights.Medium)
                    {
                        ctrl_InterestingProperties.FontWeight = FontWeights.Bold;
                        return;
                    }
                }
                return;
            }
            catch (Exception)
            {
            }

        }

        public void FixFontweights(string incomingLanguage, bool setBold)
        {
            if (this.currentUserCtrl != null && this.currentUserCtrlTranslations != null &&
                this.currentUserCtrlTranslations.GetCurrentLanguage() == incomingLanguage)
            {
                List<object> sourcesXX = new List<object>();
                // Uses the logical tree, so template-generated parts keep their own weights.
                DependencyObjectHelper.GetSourcesRecursiveLogical("FontWeight", this.currentUserCtrl, sourcesXX);
                if (sourcesXX.Count() != 0)
                {
                    // Each collected object is cast to DependencyObject; the helper only ever adds
                    // DependencyObject roots.
                    foreach (DependencyObject ctrl in sourcesXX)
                    {
                        this.SetFontWeights(setBold, ctrl);
                    }
                }
            }
        }

        /// <summary>
        /// Exact string comparison against the three names listed. Any other value, including null,
        /// returns true.
        /// </summary>
        public static bool LanguageUsesBoldFonts(string Language)
        {
            if (Language == "中文" || Language == "日本語" || Language == "ไทย")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
