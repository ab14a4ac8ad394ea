/*
 * Builds a resizable key/value list window and fills it once, in the constructor, from the
 * properties of the LegacyBlobData:LegacyJobData item under the proxy's related item.
 */
using System.Windows.Forms;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The debug "View Data Blob" window: lists the values the proxy keeps in the job's legacy blob
    /// item (LegacyBlobData:LegacyJobData).
    /// </summary>
    public class BlobViewerFrm : Form
    {
        public BlobViewerFrm(IDataBlobProxy dataBlob)
        {
            Text = "Data Blob";
            Width = 600;
            Height = 500;
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Key", 250);
            list.Columns.Add("Value", 320);
            Controls.Add(list);

            // A null proxy, related item or blob item leaves the list empty instead of failing.
            IInformationItem job = dataBlob != null ? dataBlob.RelatedInformationItem : null;
            IInformationItem blobItem = job != null ? job.GetItemByPath("LegacyBlobData:LegacyJobData", false) : null;
            if (blobItem != null)
            {
                // Properties are populated before they are read, and a null Value shows as an
                // empty cell.
                blobItem.EnsurePropertiesArePopulated();
                foreach (IItemProperty property in blobItem.Properties.Values)
                {
                    list.Items.Add(new ListViewItem(new[] { property.Name, property.Value == null ? "" : property.Value.ToString() }));
                }
            }
        }
    }
}
