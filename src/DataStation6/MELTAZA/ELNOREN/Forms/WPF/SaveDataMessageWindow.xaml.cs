/*
 * Asks the user what to do with unsaved changes. Changes holds the list of changed items the
 * window shows, and each of the four buttons records its choice in SaveChangeOption and then
 * closes the window. The caller sets Changes, AllowSigning and the texts through SetText, shows
 * the window, and then reads SaveChangeOption. DialogResult is never set, so the choice is passed
 * back only through that property.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	/// <summary>
	/// Interaction logic for SaveDataMessageWindow.xaml
	/// </summary>
	public partial class SaveDataMessageWindow : Window
	{
		public ObservableCollection<ChangedDataItem> Changes
		{
			get { return (ObservableCollection<ChangedDataItem>) this.GetValue( ChangesProperty ); }
			set { this.SetValue( ChangesProperty, value ); }
		}

		public static readonly DependencyProperty ChangesProperty =
			DependencyProperty.Register( "Changes", typeof( ObservableCollection<ChangedDataItem> ),
				typeof( SaveDataMessageWindow ) );

		public bool AllowSigning
		{
			get { return (bool) this.GetValue( AllowSigningProperty ); }
			set { this.SetValue( AllowSigningProperty, value ); }
		}

		public static readonly DependencyProperty AllowSigningProperty =
			DependencyProperty.Register( "AllowSigning", typeof( bool ), typeof( SaveDataMessageWindow ) );

		/// <summary>
		/// Only the button handlers set this value. If the window is closed some other way, such as
		/// from its title bar, the property keeps the enum's default value.
		/// </summary>
		public SaveChangeOption SaveChangeOption { get; private set; }

		public SaveDataMessageWindow()
		{
			InitializeComponent();
		}

		private void btnSaveAndSign_Click( object sender, RoutedEventArgs e )
		{
			SaveChangeOption = SaveChangeOption.SaveAndSign;
			Close();
		}

		private void btnSave_Click( object sender, RoutedEventArgs e )
		{
			SaveChangeOption = SaveChangeOption.Save;
			Close();
		}

		private void btnDiscard_Click( object sender, RoutedEventArgs e )
		{
			SaveChangeOption = SaveChangeOption.NoSave;
			Close();
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			SaveChangeOption = SaveChangeOption.Cancel;
			Close();
		}

		/// <summary>
		/// Each button takes a caption and a tooltip, passed in pairs. Every parameter is a string,
		/// so the compiler cannot catch arguments that are swapped or out of order.
		/// </summary>
		public void SetText( 
			string title, 
			string preReportMessage, string postReportMessage,
			string signAndSave, string signAndSaveTooltip, 
			string saveOnly, string saveOnlyTooltip,
			string doNotSave, string doNotSaveTooltip,
			string cancel, string cancelTooltip
			)
		{
			this.Title = title;
			this.txtPreReportMessage.Text = preReportMessage;
			this.txtPostReportMessage.Text = postReportMessage;
			this.btnSaveAndSign.Content = signAndSave;
			this.btnSaveAndSign.ToolTip = signAndSaveTooltip;
			this.btnSave.Content = saveOnly;
			this.btnSave.ToolTip = saveOnlyTooltip;
			this.btnDiscard.Content = doNotSave;
			this.btnDiscard.ToolTip = doNotSaveTooltip;
			this.btnCancel.Content = cancel;
			this.btnCancel.ToolTip = cancelTooltip;
		}
	}
}
