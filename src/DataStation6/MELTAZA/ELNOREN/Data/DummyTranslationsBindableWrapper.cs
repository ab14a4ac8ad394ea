namespace MELTAZA.ELNOREN.Data
{
    public class DummyTranslationsBindableWrapper : ITranslationsBindableWrapper
    {
        public event TranslationLanguageChangedEventHandler LanguageChanged;

        public ITextItem this[int translationID]
        {
            get
            {
                // A new item is built on each access and none are cached, so ID 42 gives a
                // separate item each time, with Text "~42".
                return new DummyTextItem() 
                { 
                    TranslationID = translationID, 
                    Text = "~" + translationID
                };
            }
        }

        public ITextItem this[int translationID, string defaultText]
        {
            get
            {
                DummyTextItem item = new DummyTextItem();
                item.TranslationID = translationID;
                item.DefaultText = defaultText;
                
                // Example: ID 42 with default "Save" gives "~42:Save".
                item.Text = "~" + translationID.ToString() + ":" + defaultText;
                
                return item;
            }
        }
        
        public void ChangeLanguage(string language)
        {
            
        }

        public string GetTranslation(int translationID, out bool success)
        {
            // Always reports failure; callers get null, not a marker string.
            success = false;
            return null;
        }

        public string[] GetAvailableLanguages()
        {
            return null;
        }

        public string GetCurrentLanguageISO()
        {
            return string.Empty;
        }

        public string GetCurrentLanguage()
        {
           return string.Empty;
        }
    }
}
