/*
 * Event data that identifies a search result item by Guid, with an optional second Guid for a note
 * item. Any id not passed to a constructor stays Guid.Empty.
 */
using System;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class SearchResultEventArgs : EventArgs
    {
        private Guid itemGuid = Guid.Empty;
        private Guid noteItemGuid = Guid.Empty;

        public SearchResultEventArgs()
        {
            itemGuid = Guid.Empty;
            noteItemGuid = Guid.Empty;
        }

        public SearchResultEventArgs(Guid itemGuid)
            : this()
        {
            this.itemGuid = itemGuid;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, but assigns both fields itself, so the
        /// end state is the same.
        /// </summary>
        public SearchResultEventArgs(Guid itemGuid, Guid noteItemGuid)
        {
            this.noteItemGuid = noteItemGuid;
            this.itemGuid = itemGuid;
        }

        public Guid ItemGuid
        {
            get { return itemGuid; }
        }
        public Guid NoteItemGuid
        {
            get { return noteItemGuid; }
        }
    }
}
