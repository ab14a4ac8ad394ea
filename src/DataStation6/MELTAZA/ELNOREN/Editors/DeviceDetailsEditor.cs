/*
 * Supplies the device parts of the shared details view: the related device item and a single
 * Device Type field.
 */
using System.Collections.Generic;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Details of the editor's related device.
    /// </summary>
    public class DeviceDetailsEditor : DocumentDetailsEditor
    {
        public override string EditorName
        {
            get { return "DeviceDetailEditor"; }
        }

        protected override IInformationItem DetailsItem
        {
            // The base class gives no setter here, so the device comes from RelatedDeviceItemGuid;
            // an empty guid leaves the view blank.
            get { return RelatedDeviceItem; }
        }

        protected override IList<KeyValuePair<string, string>> DetailsFields
        {
            get
            {
                return new List<KeyValuePair<string, string>>
                {
                    Field("DeviceType", "Device Type"),
                };
            }
        }
    }
}
