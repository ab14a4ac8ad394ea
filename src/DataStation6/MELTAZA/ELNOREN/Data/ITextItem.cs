/*
 * Declares a bindable text entry that raises PropertyChanged and has its text, several read-only
 * derived forms of that text, a read-only translation ID and a settable default text.
 */
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Data
{
    public interface ITextItem
    {
        event PropertyChangedEventHandler PropertyChanged;

        string Text { get; set; }

        string TextWithDots{get;} 

        string TextWithColon { get; }      
      
        string TextInParentheses { get; }

        string TextWithFullStop { get; }

        string TextWithQuestionMark { get; }
        
        string TextWithoutAccessors { get; }               
       
        int TranslationID { get; }

        string DefaultText { get; set; }    
    }
}
