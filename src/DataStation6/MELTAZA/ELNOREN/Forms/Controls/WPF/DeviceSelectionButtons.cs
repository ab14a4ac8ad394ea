using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// A button of the device selection for one device level (e.g. "LLProsTF"), with the device
    /// type parameter it passes on; IsSelected marks the chosen level.
    /// </summary>
    public class DeviceSelectionButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeviceSelectionButton),
            new PropertyMetadata(false, (d, e) => ((DeviceSelectionButton)d).FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal));

        public string DeviceType { get; set; }

        public string DeviceTypeParameter { get; set; }

        public string ShortDisplayName { get; set; }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }

    /// <summary>
    /// A button of the device selection that creates a document (job) of one type; it is
    /// available under the device levels of SupportedDeviceTypes (";"-separated, "all" for any).
    /// </summary>
    public class DocumentCreationButton : Button
    {
        public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register("IsAvailable", typeof(bool), typeof(DocumentCreationButton),
            new PropertyMetadata(true, (d, e) => ((DocumentCreationButton)d).Opacity = (bool)e.NewValue ? 1.0 : 0.5));

        public string DocumentType { get; set; }

        public string DeviceTypeParameter { get; set; }

        public string ShortDisplayName { get; set; }

        public string SupportedDeviceTypes { get; set; }

        public IList<string> SupportedDeviceTypesList
        {
            get
            {
                return string.IsNullOrEmpty(SupportedDeviceTypes) ? null
                    : SupportedDeviceTypes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
            }
        }

        public bool IsAvailable
        {
            get { return (bool)GetValue(IsAvailableProperty); }
            set { SetValue(IsAvailableProperty, value); }
        }
    }
}
