using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.WPF
{
  internal class PatientDeviceJobConverter : IValueConverter
  {
    /// <summary>
    /// Flattens devices into their job items. Null input or a value that is not a List of
    /// IViewableItem gives null, not an empty collection; non-device items and non-job sub-items
    /// are skipped.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      ObservableNotifiableCollection<IViewableItem> returnVal = null;
      if (value != null)
      {
        var listVal = value as List<IViewableItem>;
        if (listVal != null)
        {
          returnVal = new ObservableNotifiableCollection<IViewableItem>();
          foreach (var deviceItem in listVal)
          {
            var item = deviceItem as DeviceViewableItem;
            if (item != null && item.SubItems != null && item.SubItems.Count > 0)
            {
              foreach (var subItem in item.SubItems)
              {
                var jobItem = subItem as JobViewableItem;
                if (jobItem != null)
                {
                  // Mutates the job's ID before it is shown, so the rename persists on the source
                  // item and not only in the view.
                  FixJobNames(item, jobItem);
                  returnVal.Add(jobItem);
                }
              }
            }
          }
        }
      }
      return returnVal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // One-way converter; edits never flow back to the source.
      return Binding.DoNothing;
    }

    private static void FixJobNames(DeviceViewableItem deviceItem, JobViewableItem jobItem)
    {
      // Check if Device is a new one and jobitem has an old name
      // We want to fix this only where there is one job item and it's the wrong name (aka product code)
      // and the device name is not the default, as when the default there is nothing we can do
      if (deviceItem.SubItems.Count == 1 &&
          DsBeforeVersion62(jobItem) &&
          string.Compare(deviceItem.ItemID, jobItem.ItemID, StringComparison.OrdinalIgnoreCase) != 0 &&
          !(StringMatchDeviceDefaultNamePattern(deviceItem.ItemID)))
      {
        // It differs from the correct ID which is the same as the device item
        // Set it now
        jobItem.InformationItem.ID = deviceItem.ItemID;
      }
    }

    private static bool DsBeforeVersion62(JobViewableItem jobItem)
    {
      bool returnVal = false;
      // Only the job items created before version 6.2 do not have this property set, so
      // we can return true only when jobitem does not have this property, as the fix
      // on the jobitems is needed only  when created with earlier versions
      if (String.IsNullOrEmpty(jobItem.InformationItem.GetValueAsString("DataStationVersion", string.Empty)))
      {
        returnVal = true;
      }

      return returnVal;
    }

    private static bool StringMatchDeviceDefaultNamePattern(string str)
    {
      bool returnVal = false;
      if (!String.IsNullOrEmpty(str))
      {
        // Anchored only at the end, so any string ending in the pattern matches, for example
        // "x_ELNOREN-20160106-D1". Exactly eight digits are required. The regex is rebuilt on every
        // call.
        var reg = new System.Text.RegularExpressions.Regex(@"([a-zA-Z0-9]+\-[0-9]{8}\-D[0-9]+){1}\z"); //ELNOREN-20160106-D1 for example, does not match NAME-20160104
        returnVal = reg.IsMatch(str);
      }

      return returnVal;
    }
  }
}
