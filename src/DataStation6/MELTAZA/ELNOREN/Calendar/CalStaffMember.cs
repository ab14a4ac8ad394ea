/*
 * A staff-member resource whose Header, while no header text is set, takes the current Name.
 */
namespace MELTAZA.ELNOREN.Calendar {
    using MELTAZA.ELNOREN.Extensions;

    public class CalStaffMember : CalResourceBase {

        [CalSave(false)]
        public override string Header {
            // The copy from Name is kept in HeaderTxt and raises no PropertyChanged.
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
    }
}
