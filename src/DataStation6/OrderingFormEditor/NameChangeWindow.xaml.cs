/*
 * Edits a person's first name, last name and email address. The constructor stores the incoming
 * values both in bindable dependency properties and in readonly fields. OK keeps the edits only
 * when both names are non-empty, and Cancel restores the stored originals. Messages come from
 * GetTranslation, which reads from the Translations wrapper when one is present and otherwise
 * marks the fallback text.
 */
#region

using System;
using System.Windows;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

#endregion

namespace OrderingFormEditor
{
	/// <summary>
	///     Interaction logic for NameChangeWindow.xaml
	/// </summary>
	public partial class NameChangeWindow : Window
	{
		public static readonly DependencyProperty FirstNameProperty =
			DependencyProperty.Register("FirstName",
				typeof(string), typeof(NameChangeWindow));

		public static readonly DependencyProperty LastNameProperty =
			DependencyProperty.Register("LastName",
				typeof(string), typeof(NameChangeWindow));

		public static readonly DependencyProperty EmailProperty =
			DependencyProperty.Register("Email",
				typeof(string), typeof(NameChangeWindow));

		protected static readonly DependencyProperty TranslationsProperty =
			DependencyProperty.Register("Translations",
				typeof(ITranslationsBindableWrapper), typeof(NameChangeWindow));

		/// <summary>
		/// These snapshots let Cancel undo edits made through the bound properties.
		/// </summary>
		private readonly string _originalFirst;
		private readonly string _originalLast;
		private readonly string _originalEmail;
		public string LanguageOB;

		public NameChangeWindow(string first, string last, string email, string languageOB, ITranslationsBindableWrapper trans)
		{
			FirstName = first;
			LastName = last;
			Email = email;
			_originalFirst = first;
			_originalLast = last;
			_originalEmail = email;
			LanguageOB = languageOB;
			Translations = trans;

			InitializeComponent();
		}

		public string FirstName
		{
			get { return (string) GetValue(FirstNameProperty); }
			set { SetValue(FirstNameProperty, value); }
		}

		public string LastName
		{
			get { return (string) GetValue(LastNameProperty); }
			set { SetValue(LastNameProperty, value); }
		}

		public string Email
		{
			get { return (string) GetValue(EmailProperty); }
			set { SetValue(EmailProperty, value); }
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// A null or empty name shows a warning and returns without setting DialogResult, so
			// the window stays open for correction.
			if (String.IsNullOrEmpty(FirstName))
			{
				MessageBox.Show(GetTranslation(99328, "Please enter valid first name"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (String.IsNullOrEmpty(LastName))
			{
				MessageBox.Show(GetTranslation(99329, "Please enter valid last name"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			DialogResult = true;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// The originals are restored after DialogResult is set, so a caller reading FirstName,
			// LastName or Email afterwards sees the unedited values.
			DialogResult = false;
			FirstName = _originalFirst;
			LastName = _originalLast;
			Email = _originalEmail;
		}

		protected string GetTranslation(int textID, string defaultText)
		{
			return GetTranslation(textID, defaultText, false);
		}

		protected string GetTranslation(int textID, string defaultText, bool stripAccessCharacters)
		{
			// Without Translations the fallback text is tagged with its ID, for example 99328
			// gives "!99328:Please enter valid first name". With stripping, "_Save" becomes
			// "Save", and a null lookup text is returned as null.
			var result = "";
			if (Translations != null)
			{
				result = Translations[textID, defaultText].Text;
				if (stripAccessCharacters && result != null)
				{
					result = result.Replace("&", "");
					result = result.Replace("_", "");
				}
			}
			else
				result = "!" + textID + ":" + defaultText;
			return result;
		}

		protected ITranslationsBindableWrapper Translations
		{
			get { return (ITranslationsBindableWrapper) GetValue(TranslationsProperty); }
			set { SetValue(TranslationsProperty, value); }
		}

		protected string TextDBPath => System.IO.Path.Combine(RalleRexUtils.GetExecutingDirectoryForCurrentAssembly(), "DS6.dat");

		public ITranslationsBindableWrapper ProvidedTranslationHandler { get; set; }

		protected virtual bool InitialiseTranslationHandling()
		{
			var result = true;

			// A supplied handler takes precedence over building one from TextDBPath and
			// LanguageOB, and both paths return true.
			if (ProvidedTranslationHandler != null)
			{
				Translations = ProvidedTranslationHandler;
				return result;
			}

			if (!String.IsNullOrEmpty(TextDBPath))
				Translations = new TranslationsBindableWrapper(TextDBPath, LanguageOB);

			return result;
		}
	}
}
