/*
 * Holds a fixed Text set directly by the caller, with no translation lookup, and builds punctuated
 * and accessor-stripped variants from it each time one is read.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MELTAZA.ELNOREN.Data
{
    public class DummyTextItem : ITextItem
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Text { get; set; }
        public string TextWithDots { get { return Text + "..."; } }
        public string TextWithColon { get { return Text + ":"; } }
        public string TextWithQuestionMark { get { return Text + "?"; } }
        public string TextInParentheses { get { return "(" + Text + ")"; } }
        public string TextWithFullStop { get { return Text + "."; } }
        public string TextWithoutAccessors
        {
            get
            {
                // Doubled "&&" and "__" are parked in markers so that single accessor marks can be
                // dropped, then restored as literal characters; for example "_Save && Exit"
                // becomes "Save & Exit".
                return Text.Replace("&&", "#DOUBLEAMP#").Replace("__", "#DOUBLEUNDERLINE#").Replace("&", "").Replace("_", "").Replace("#DOUBLEAMP#", "&").Replace("#DOUBLEUNDERLINE#", "_");
            }
        }

        public int TranslationID { get; set; }
        public string DefaultText { get; set; }
    }
}
