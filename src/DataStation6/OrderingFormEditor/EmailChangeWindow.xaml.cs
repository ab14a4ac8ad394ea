/*
 * Edits how an order group's notifications are sent: the email and CC addresses and their aliases,
 * plus the email and fax sending flags. The constructor copies an OrderGroupEmail into dependency
 * properties, which the window's controls can bind to, and keeps the passed object as
 * OriginalEmailInfo. On OK, the current property values are packed into a new OrderGroupEmail in
 * EmailInfo and DialogResult becomes true. On Cancel, DialogResult is false and EmailInfo stays
 * null, so callers should read EmailInfo only after a true result.
 */
#region

using System.Windows;
using MELTAZA.ELNOREN.Data;

#endregion

namespace OrderingFormEditor
{
	/// <summary>
	///     Interaction logic for EmailChangeWindow.xaml
	/// </summary>
	public partial class EmailChangeWindow : Window
	{
		/// <summary>
		/// These properties are registered without metadata, so each string property defaults to
		/// null and each bool property below defaults to false until the constructor sets it.
		/// </summary>
		public static readonly DependencyProperty OrderTypeDescriptionProperty =
			DependencyProperty.Register("OrderTypeDescription",
				typeof(string), typeof(EmailChangeWindow));

		public static readonly DependencyProperty GroupIDProperty =
			DependencyProperty.Register("GroupID",
				typeof(string), typeof(EmailChangeWindow));

		public static readonly DependencyProperty EmailAddrProperty =
			DependencyProperty.Register("EmailAddr",
				typeof(string), typeof(EmailChangeWindow));

		public static readonly DependencyProperty EmailAliasProperty =
			DependencyProperty.Register("EmailAlias",
				typeof(string), typeof(EmailChangeWindow));

		public static readonly DependencyProperty CCAddrProperty =
			DependencyProperty.Register("CCAddr",
				typeof(string), typeof(EmailChangeWindow));

		public static readonly DependencyProperty CCAliasProperty =
			DependencyProperty.Register("CCAlias",
				typeof(string), typeof(EmailChangeWindow));

		public static readonly DependencyProperty SendByFaxProperty =
			DependencyProperty.Register("SendByFax",
				typeof(bool), typeof(EmailChangeWindow));

		public static readonly DependencyProperty FaxAllowedProperty =
			DependencyProperty.Register("FaxAllowed",
				typeof(bool), typeof(EmailChangeWindow));

		public static readonly DependencyProperty SendByEmailProperty =
			DependencyProperty.Register("SendByEmail",
				typeof(bool), typeof(EmailChangeWindow));

		/// <summary>
		/// This class never assigns Translations, so it stays null unless it is set from outside
		/// after construction.
		/// </summary>
		public static readonly DependencyProperty TranslationsProperty =
			DependencyProperty.Register("Translations",
				typeof(ITranslationsBindableWrapper), typeof(EmailChangeWindow));

		/// <summary>
		/// This holds the dialog's result: null until OK is clicked, then a newly built object
		/// separate from OriginalEmailInfo.
		/// </summary>
		public OrderGroupEmail EmailInfo { get; set; }

		public OrderGroupEmail OriginalEmailInfo { get; set; }

		/// <summary>
		/// The values are assigned before InitializeComponent, so they are already in place when
		/// the controls are created. A null emailInfo throws on the first property read.
		/// </summary>
		public EmailChangeWindow(OrderGroupEmail emailInfo)
		{
			EmailAddr = emailInfo.EmailAddress;
			EmailAlias = emailInfo.EmailAlias;
			CCAddr = emailInfo.CCAddress;
			CCAlias = emailInfo.CCAlias;
			GroupID = emailInfo.OrderGroupID;
			OrderTypeDescription = emailInfo.OrderTypeDescription;
			SendByEmail = emailInfo.SendByEmail;
			SendByFax = emailInfo.SendByFax;
			FaxAllowed = emailInfo.FaxAllowed;

			OriginalEmailInfo = emailInfo;

			InitializeComponent();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// Only seven fields are copied. OrderTypeDescription and FaxAllowed keep the new
			// object's defaults, so a caller that needs them must read OriginalEmailInfo.
			EmailInfo = new OrderGroupEmail();
			EmailInfo.EmailAddress = EmailAddr;
			EmailInfo.EmailAlias = EmailAlias;
			EmailInfo.CCAddress = CCAddr;
			EmailInfo.CCAlias = CCAlias;
			EmailInfo.OrderGroupID = GroupID;
			EmailInfo.SendByEmail = this.SendByEmail;
			EmailInfo.SendByFax = this.SendByFax;

			// In a window opened with ShowDialog, setting DialogResult closes it and makes
			// ShowDialog return this value.
			DialogResult = true;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		public string OrderTypeDescription
		{
			get { return (string) GetValue(OrderTypeDescriptionProperty); }
			set { SetValue(OrderTypeDescriptionProperty, value); }
		}

		public string GroupID
		{
			get { return (string) GetValue(GroupIDProperty); }
			set { SetValue(GroupIDProperty, value); }
		}

		public string EmailAddr
		{
			get { return (string) GetValue(EmailAddrProperty); }
			set { SetValue(EmailAddrProperty, value); }
		}

		public string EmailAlias
		{
			get { return (string) GetValue(EmailAliasProperty); }
			set { SetValue(EmailAliasProperty, value); }
		}

		public string CCAddr
		{
			get { return (string) GetValue(CCAddrProperty); }
			set { SetValue(CCAddrProperty, value); }
		}

		public string CCAlias
		{
			get { return (string) GetValue(CCAliasProperty); }
			set { SetValue(CCAliasProperty, value); }
		}

		public bool SendByFax
		{
			get { return (bool) GetValue(SendByFaxProperty); }
			set { SetValue(SendByFaxProperty, value); }
		}
		public bool FaxAllowed
		{
			get { return (bool) GetValue(FaxAllowedProperty); }
			set { SetValue(FaxAllowedProperty, value); }
		}

		public bool SendByEmail
		{
			get { return (bool) GetValue(SendByEmailProperty); }
			set { SetValue(SendByEmailProperty, value); }
		}

		public ITranslationsBindableWrapper Translations
		{
			get { return (ITranslationsBindableWrapper) GetValue(TranslationsProperty); }
			set { SetValue(TranslationsProperty, value); }
		}
	}
}
