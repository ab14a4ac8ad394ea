using System;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// A request to select (or refresh) an item in the navigation; the handler sets Success when
    /// it found the item.
    /// </summary>
    public class SelectItemEventArgs : EventArgs
    {
        public SelectItemEventArgs(Guid itemGuid)
        {
            ItemGuid = itemGuid;
        }

        public Guid ItemGuid { get; private set; }

        public bool Success { get; set; }
    }
}
