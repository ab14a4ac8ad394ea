/*
 * A WPF DependencyObject whose Translations property holds an ITranslationsBindableWrapper. It
 * defaults to the dummy wrapper, which returns "~ID" texts, so bindings resolve without a text
 * database.
 */
using MELTAZA.ELNOREN.Data;
using System.Windows;

namespace MELTAZA.ELNOREN.Tools
{
    public class DummyTranslationsContext : DependencyObject
    {
        #region D.P. Translations

        /// <summary>
        /// The metadata default is a single wrapper shared by every object with no local value. The
        /// constructor sets a local value, so each context gets its own wrapper.
        /// </summary>
        public static readonly DependencyProperty TranslationsProperty
            = DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), 
            typeof(DummyTranslationsContext),                
            new FrameworkPropertyMetadata(new DummyTranslationsBindableWrapper()));
            

        public ITranslationsBindableWrapper Translations
        {
          get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
          set { SetValue(TranslationsProperty, value); }
        }

        public DummyTranslationsContext()
        {
            Translations = new DummyTranslationsBindableWrapper();
        }

        #endregion
    }
}
