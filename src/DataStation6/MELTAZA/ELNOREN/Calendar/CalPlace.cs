/*
 * Place resource in which Header and Place are two names for the same HeaderTxt text, each raising
 * its own change notice; only Place carries CalSave(true).
 */
using MELTAZA.ELNOREN.Extensions;

namespace MELTAZA.ELNOREN.Calendar {
    public class CalPlace : CalResourceBase {
        [CalSave(false)]
        public override string Header {
            get { return HeaderTxt; }
            set {
                HeaderTxt = value;
                OnPropertyChanged("Header");
            }
        }

        [CalSave(true)]
        public string Place {
            get { return HeaderTxt; }
            set {
                HeaderTxt = value;
                OnPropertyChanged("Place");
            }
        }
    }
}
