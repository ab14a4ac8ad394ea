/*
 * Event arguments for a language change; they carry no data.
 */
namespace MELTAZA.ELNOREN.Data
{
    public class TranslationLanguageChangedEventHandlerArgs
    {
        public TranslationLanguageChangedEventHandlerArgs()
        {
            
        }
    }
}
