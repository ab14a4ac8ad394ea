/*
 * Shows a bitmap held in a dependency property and lets the user copy it to the clipboard or save
 * it as a PNG file; both button handlers read the current BitmapSource at click time.
 */
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	/// <summary>
	/// Interaction logic for BitmapViewWindow.xaml
	/// </summary>
	public partial class BitmapViewWindow : Window
	{
		public BitmapSource BitmapSource
		{
			get { return (BitmapSource)GetValue(BitmapSourceProperty); }
			set { SetValue(BitmapSourceProperty, value); }
		}

		/// <summary>
		/// Registered without default metadata, so the value stays null until a caller or binding
		/// sets it.
		/// </summary>
		public static readonly DependencyProperty BitmapSourceProperty
			= DependencyProperty.Register("BitmapSource", typeof(BitmapSource), typeof(BitmapViewWindow));

		public BitmapViewWindow()
		{
			InitializeComponent();
		}

		private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
		{
			Clipboard.SetImage(BitmapSource);
		}

		private void btnSaveImage_Click(object sender, RoutedEventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "PNG Images|*.png|All Files|*.*";

			// ShowDialog returns a nullable bool; only an explicit true proceeds.
			bool? response = saveFileDialog.ShowDialog(this);
			if (response == true)
			{
				string filename = saveFileDialog.FileName;

				PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
				// The source is wrapped as the single frame, so the file is PNG even under the All
				// Files filter.
				pngBitmapEncoder.Frames.Add(BitmapFrame.Create(BitmapSource));

				// FileMode.Create overwrites any existing file with that name.
				using (FileStream fileStream = new FileStream(filename, FileMode.Create))
				{
					pngBitmapEncoder.Save(fileStream);
				}
			}
		}
	}
}
