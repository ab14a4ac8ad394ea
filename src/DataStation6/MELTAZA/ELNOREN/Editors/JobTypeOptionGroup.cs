/*
 * Mutable settings for one option group: a string ID, a header text ID, and flags for whether the
 * group is selected or hidden. Defaults are an empty ID, a header text ID of -1, and both flags
 * false.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public class JobTypeOptionGroup
    {
        private string groupID = "";
        /// <summary>
        /// -1 is the same value GetTranslationEventArgs uses when it has no text ID.
        /// </summary>
        private int headerTextID = -1;
        private bool selected = false;
        private bool hideGroup = false;

        public string GroupID
        {
            get
            {
                return groupID;
            }

            set
            {
                groupID = value;
            }
        }

        public int HeaderTextID
        {
            get
            {
                return headerTextID;
            }

            set
            {
                headerTextID = value;
            }
        }

        public bool Selected
        {
            get
            {
                return selected;
            }

            set
            {
                selected = value;
            }
        }

        public bool HideGroup
        {
            get
            {
                return hideGroup;
            }

            set
            {
                hideGroup = value;
            }
        }
    }
}
