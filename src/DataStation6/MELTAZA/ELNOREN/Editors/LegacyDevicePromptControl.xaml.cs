/*
 * A WPF editor control that shows a list of device key/value pairs in the cboDevice combo box and
 * exposes the list, a selected pair and a translations wrapper as dependency properties. A caller
 * fills the list through PopulateListAvailableListDevices, which rebuilds the collection, points
 * the combo box at it and selects the first entry.
 */
using MELTAZA.ELNOREN.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Editors
{
	public partial class LegacyDevicePromptControl : DocumentEditor
	{

		public static readonly DependencyProperty SelectedDeviceProperty = DependencyProperty.Register("SelectedDevice", typeof(KeyValuePair<string, string>), typeof(LegacyDevicePromptControl));
		public static readonly DependencyProperty ListDevicesProperty = DependencyProperty.Register("ListDevices", typeof(ObservableCollection<KeyValuePair<string, string>>), typeof(LegacyDevicePromptControl));
		/// <summary>
		/// Dependency property holding the translations used by the control.
		/// </summary>
		protected static readonly DependencyProperty TranslationsProperty = DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(LegacyDevicePromptControl));

		/// <summary>
		/// Initializes a new instance of the <see cref="LegacyDevicePromptControl" /> class.
		/// </summary>
		public LegacyDevicePromptControl()
		{
			this.InitializeComponent();
		}

		public KeyValuePair<string, string> SelectedDevice
		{
			get
			{
				var value = GetValue(SelectedDeviceProperty);
				return (KeyValuePair<string, string>)value;
			}
			set
			{
				SetValue(SelectedDeviceProperty, value);
			}
		}

		public ObservableCollection<KeyValuePair<string, string>> ListDevices
		{
			get
			{
				var value = GetValue(ListDevicesProperty);
				return (ObservableCollection<KeyValuePair<string, string>>)value;
			}
			set
			{
				SetValue(ListDevicesProperty, value);
			}
		}

		public void PopulateListAvailableListDevices(string deviceType, IList<KeyValuePair<string, string>> supportedDevices)
		{
			// Each call replaces the collection rather than clearing it, so earlier entries are
			// dropped and anything holding the old instance no longer sees changes.
			ListDevices = new ObservableCollection<KeyValuePair<string, string>>();
			// Null or empty input leaves the list empty, so the combo box shows nothing and no
			// item is selected below.
			if (supportedDevices != null && supportedDevices.Count > 0)
			{
				foreach (var item in supportedDevices) { ListDevices.Add(item); }
			}

			cboDevice.ItemsSource = ListDevices;

			if (cboDevice.Items.Count > 0)
			{
				// Selects the first device, so for entries ("a","A") and ("b","B") the combo box
				// starts on ("a","A").
				cboDevice.SelectedItem = cboDevice.Items[0];
			}
		}

		/// <summary>
		/// Gets or Sets Translations
		/// </summary>
		public ITranslationsBindableWrapper Translations
		{
			get
			{
				var value = GetValue(TranslationsProperty);
				return (ITranslationsBindableWrapper)value;
			}
			set
			{
				SetValue(TranslationsProperty, value);
			}
		}
	}
}
