/*
 * Groups ResourceUsage rows in a WPF collection view by their appointment's header, so all entries
 * for one appointment share a group; any other item gets a null group name.
 */
using System.ComponentModel;
using System.Globalization;

// ReSharper disable once CheckNamespace
namespace MELTAZA.ELNOREN.Calendar
{
    internal class ResourceUsageGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            var resAppointment = item as ResourceUsage;
            if (resAppointment != null)
            {
                return resAppointment.Header;
            }

            return null;
        }
    }
}
