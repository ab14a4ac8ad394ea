/*
 * Dialog for choosing a printer. The caller fills AvailablePrinters, sets the message and button
 * captions through SetText, shows the window, and reads SelectedPrinter after it closes with a
 * true DialogResult. The printer-settings button does not close the window. It only raises
 * RequestChangePrinterSettings, so the owner can show its own settings while this dialog stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	/// <summary>
	/// Interaction logic for PrinterSelectionWindow.xaml
	/// </summary>
	public partial class PrinterSelectionWindow : Window
	{
		public string SelectedPrinter
		{
			// The value lives in a dependency property so the XAML can bind to it, and it reads as
			// null until a printer is chosen.
			get { return (string) this.GetValue( SelectedPrinterProperty ); }
			set { this.SetValue( SelectedPrinterProperty, value ); }
		}

		public static readonly DependencyProperty SelectedPrinterProperty =
			DependencyProperty.Register( "SelectedPrinter", typeof( string ), typeof( PrinterSelectionWindow ) );

		public IList<string> AvailablePrinters
		{
			get { return (IList<string>) this.GetValue( AvailablePrintersProperty ); }
			set { this.SetValue( AvailablePrintersProperty, value ); }
		}

		public static readonly DependencyProperty AvailablePrintersProperty =
			DependencyProperty.Register( "AvailablePrinters", typeof( IList<string> ), typeof( PrinterSelectionWindow ) );

		public event EventHandler<EventArgs> RequestChangePrinterSettings;

		public PrinterSelectionWindow()
		{
			InitializeComponent();
		}

		public void SetText( string title, string message, string settings, string ok, string cancel )
		{
			this.Title = title;
			this.txtMessage.Text = message;
			this.btnPrinterSettings.Content = settings;
			this.btnOK.Content = ok;
			this.btnCancel.Content = cancel;
		}

		private void btnOK_Click( object sender, RoutedEventArgs e )
		{
			// WPF allows setting DialogResult only on a window opened with ShowDialog, and the
			// value becomes that call's return value.
			DialogResult = true;
			Close();
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			DialogResult = false;
			Close();
		}

		private void btnPrinterSettings_Click( object sender, RoutedEventArgs e )
		{
			OnRequestChangePrinterSettings();
		}

		private void OnRequestChangePrinterSettings()
		{
			// The handler is copied to a local first, so a subscriber removed between the null
			// check and the call cannot cause a NullReferenceException.
			var handler = RequestChangePrinterSettings;
			if( handler != null ) handler( this, EventArgs.Empty );
		}
	}
}
