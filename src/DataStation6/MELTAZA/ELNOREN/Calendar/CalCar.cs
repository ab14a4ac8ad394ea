/*
 * Car resource: CarName writes the shared Name with a change notice, and Header falls back to
 * Name.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar {
    public class CalCar : CalResourceBase {
        [CalSave(true)]
        public string CarName {
            get { return Name; }
            set {
                Name = value;
                OnPropertyChanged("CarName");
            }
        }

        [CalSave(false)]
        public override string Header {
            get {
                // Once filled from Name, HeaderTxt keeps that copy; Header's setter replaces it
                // without raising a change notice.
                if (string.IsNullOrEmpty(HeaderTxt)) {
                    HeaderTxt = Name;
                }
                return HeaderTxt;
            }
            set { HeaderTxt = value; }
        }
    }
}
