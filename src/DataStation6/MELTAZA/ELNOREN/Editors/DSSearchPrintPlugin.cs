/*
 * Editor plugin that holds the search-result print arguments and translations. When the base
 * requests an editor instance, it creates a DSSearchPrintEditor over those arguments and passes it
 * the translations.
 */
using System.Windows.Controls;
using System.Windows.Markup;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.DSSearch;

namespace MELTAZA.ELNOREN.Editors
{
	public class DSSearchPrintPlugin : DocumentEditorPlugin
	{
		private SearchResultPrintEventArgs printItems;

		/// <summary>
		/// With this constructor printItems stays null, so the editor is created without arguments.
		/// </summary>
		public DSSearchPrintPlugin() { }

		public DSSearchPrintPlugin(SearchResultPrintEventArgs args, ITranslationsBindableWrapper translations)
		{
			printItems = args;
			Translations = translations;
		}

		protected override void CreateDocumentEditorInstance()
		{
			DocumentEditor = new DSSearchPrintEditor(printItems);

			DocumentEditor.ProvidedTranslationHandler = this.Translations;
		}

		public override double PluginIndex
		{
			get
			{
				return 10;
			}
		}

		public override string Name
		{
			get
			{
				return "DSSearchPrintPlugin";
			}
		}
	}
}
