/*
 * Adapts Translations to ITranslationsBindableWrapper for data binding. It hands out one TextItem
 * per translation ID, created on the first request and kept in a list, and passes lookups and
 * language queries to the inner Translations. ChangeLanguage sets the inner current language and
 * then raises LanguageChanged. If the text database cannot be opened in the constructor, the error
 * is only logged, and every method then falls back to empty, false or null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using MELTAZA.ELNOREN.Tools;


namespace MELTAZA.ELNOREN.Data
{
    public class TranslationsBindableWrapper : ITranslationsBindableWrapper
    {
        public event TranslationLanguageChangedEventHandler LanguageChanged;

        private Translations translations;
        /// <summary>
        /// Holds the last language passed in, for the no-change check. It is not read back from
        /// Translations, so setting CurrentLanguage directly on InnerTranslationsHandler can make
        /// the two differ.
        /// </summary>
        private string currentLanguage;
        /// <summary>
        /// Holds one item per ID and is searched linearly on every indexer access.
        /// </summary>
        private List<TextItem> boundTextItems;

        public TranslationsBindableWrapper(string textDatName)
            : this(textDatName, "English")
        {

        }

        public TranslationsBindableWrapper(string textDatName, string defaultLanguage)
        {
            // A relative name is resolved against the directory of the assembly that
            // Assembly.GetCallingAssembly returns.
            if (!Path.IsPathRooted(textDatName))
            {
                string textDatPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
                textDatName = Path.Combine(textDatPath, textDatName);              
            }

            try
            {
                // Throws FileNotFoundException when the file is missing. The catch logs it and
                // leaves translations null.
                this.translations = new Translations(textDatName, defaultLanguage);
                OBLogger.WriteOBLog("Translation Handling", "Loading text database: " + textDatName, -1);
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("Translation Handling Error", "Error loading text database "+ textDatName + ": " + e.Message, 2);               
            }

            // Set even when loading failed.
            this.currentLanguage = defaultLanguage;
            this.boundTextItems = new List<TextItem>();
        }

        public Translations InnerTranslationsHandler
        {
            get
            {
                return this.translations;
            }
        }
        
        public ITextItem this[int translationID]
        {
            get
            {
                var textItem = this.boundTextItems.FirstOrDefault(t => t.TranslationID == translationID);
                if (textItem == null)
                {
                    textItem = new TextItem(this, translationID);
                    this.boundTextItems.Add(textItem);
                }
                return textItem;
            }
        }

        public ITextItem this[int translationID, string defaultText]
        {
            get
            {
                // The default text is applied only when the item is created. A later call for the
                // same ID with another default gets the original item unchanged.
                var textItem = this.boundTextItems.FirstOrDefault(t => t.TranslationID == translationID);
                if (textItem == null)
                {
                    textItem = new TextItem(this, translationID);
                    this.boundTextItems.Add(textItem);
                    textItem.DefaultText = defaultText;
                }
                return textItem;
            }
        }

        public string GetTranslation(int translationID, out bool success)
        {
            if (this.translations != null)
            {
                // Returns the raw result, including "?42" or "#42" markers, and no default text is
                // applied.
                return this.translations.GetTranslation((long)translationID, out success);
            }
            success = false;
            return "";
        }

        public string GetCurrentLanguageISO()
        {
            if (this.translations != null)
            {
                return this.translations.CurrentLanguageISO;
            }
            return "";
        }

        public string GetCurrentLanguage()
        {
            if (this.translations != null)
            {
                return this.translations.CurrentLanguage;
            }
            return "";
        }

        public string[] GetAvailableLanguages()
        {
            if (this.translations != null)
            {
                return this.translations.GetAvailableLanguages();
            }
            // Returns null here, whereas Translations returns an empty array when it cannot load
            // the file.
            return null;
        }

        public void ChangeLanguage(string language)
        {
            if (this.translations == null) return;

            // Ordinal string comparison. Asking again for the same name raises no event.
            if (language == this.currentLanguage) 
                return;

            this.currentLanguage = language;
            this.translations.CurrentLanguage = language;
            
            OnLanguageChanged(new TranslationLanguageChangedEventHandlerArgs());
        }

        protected virtual void OnLanguageChanged(TranslationLanguageChangedEventHandlerArgs eventArgs)
        {
            // Copies the handler to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            TranslationLanguageChangedEventHandler handler = this.LanguageChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
