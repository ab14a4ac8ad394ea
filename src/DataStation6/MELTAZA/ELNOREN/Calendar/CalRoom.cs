/*
 * A room resource whose Header falls back to its Name, and whose Name is also exposed as the
 * RoomName property.
 */
namespace MELTAZA.ELNOREN.Calendar {
    using MELTAZA.ELNOREN.Extensions;

    public class CalRoom : CalResourceBase{

        /// <summary>
        /// Reading an empty header copies Name into HeaderTxt, so later Name changes leave a header
        /// that has already been read unchanged.
        /// </summary>
        [CalSave(false)]
        public override string Header {
            get {
                if (string.IsNullOrEmpty(HeaderTxt))
                    HeaderTxt = Name;
                return HeaderTxt;
            }
            set {
                HeaderTxt = value;
                OnPropertyChanged("Header");
            }
        }

        /// <summary>
        /// Reads and writes the base Name, but raises a change notification only for "RoomName".
        /// </summary>
        [CalSave(true)]
        public string RoomName {
            get {
                return Name;
            }
            set {
                Name = value;
                OnPropertyChanged("RoomName");
            }
        }
    }
}
