/*
 * Turns a translation ID into display text through a parent wrapper and keeps that text current.
 * The constructor subscribes to the wrapper's language-change event and loads the first
 * translation. Each later language change reloads the text and raises PropertyChanged, so bound
 * views refresh. When no translation is found, Text shows a marked fallback instead.
 */
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    public class TextItem : INotifyPropertyChanged, ITextItem
    {
        private TranslationsBindableWrapper parentWrapper;

        private string text;

        public event PropertyChangedEventHandler PropertyChanged;

        public TextItem(TranslationsBindableWrapper parentWrapper, int translationID)
        {
            this.parentWrapper = parentWrapper;
            TranslationID = translationID;
            bool found = false;
            // With no wrapper, the text is never set and found stays false, so Text reads in its
            // fallback form.
            if (parentWrapper != null)
            {
                parentWrapper.LanguageChanged += parentWrapper_LanguageChanged;
                Text = this.parentWrapper.GetTranslation(TranslationID, out found);
            }
            TextItemFound = found;
        }

        protected bool TextItemFound { get; set; }

        void parentWrapper_LanguageChanged(object sender, TranslationLanguageChangedEventHandlerArgs args)
        {
            bool found;
            Text = parentWrapper.GetTranslation(TranslationID, out found);
            TextItemFound = found;
            // An empty property name signals that all properties changed, which covers Text and
            // every variant derived from it.
            OnPropertyChanged("");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Text
        {
            get
            {
                // When the lookup failed, this shows the ID and the default text: ID 42 with
                // DefaultText "Open" gives "?42:Open". Because it is built on each read, a
                // DefaultText assigned after construction still appears.
                return TextItemFound ? text : "?" + TranslationID + ":" + DefaultText;
            }
            set { text = value; }
        }

        public override string ToString()
        {
            return Text;
        }

        public string TextWithFullStop
        {
            get { return Text + "."; }
        }
        public string TextWithQuestionMark
        {
            get { return Text + "?"; }
        }
        public int TranslationID { get; private set; }
        public string DefaultText { get; set; }
        public string TextWithDots { get { return Text + "..."; } }
        public string TextWithColon { get { return Text + ":"; } }
        public string TextInParentheses { get { return "(" + Text + ")"; } }

        public string TextWithoutAccessors
        {
            get
            {
                // Strips accessor marks the same way as the dummy item: "&&" and "__" survive as
                // single characters, while a lone "&" or "_" is removed.
                return Text.Replace("&&", "#DOUBLEAMP#").Replace("__", "#DOUBLEUNDERLINE#").Replace("&", "").Replace("_", "").Replace("#DOUBLEAMP#", "&").Replace("#DOUBLEUNDERLINE#", "_");
            }
        }
    }
}
