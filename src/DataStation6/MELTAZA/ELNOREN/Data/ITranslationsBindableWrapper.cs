/*
 * Declares the event signature for language changes and the contract that both the database-backed
 * wrapper and the dummy wrapper implement: indexed access to text items by ID, raw lookups and
 * language queries.
 */
namespace MELTAZA.ELNOREN.Data
{
	public delegate void TranslationLanguageChangedEventHandler(object sender, TranslationLanguageChangedEventHandlerArgs args);

    public interface ITranslationsBindableWrapper
    {
        event TranslationLanguageChangedEventHandler LanguageChanged;

        ITextItem this[int translationID]
        {
            get;
        }

        ITextItem this[int translationID, string defaultText]
        {
            get;
        }

        void ChangeLanguage(string language);            
       
        string GetTranslation(int translationID, out bool success);             
      
        string[] GetAvailableLanguages();
      
        string GetCurrentLanguageISO();
        
        string GetCurrentLanguage();             
    }
}
