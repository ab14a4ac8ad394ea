/*
 * Declares the members shared by calendar display items: header, image, selection flag, backing
 * information item, a viewable object and a change event.
 */
namespace MELTAZA.ELNOREN.Calendar {
    using System.ComponentModel;
    using System.Windows.Media;
    using MELTAZA.ELNOREN.Data;


    public interface ICalBase {
        string Header {
            get;
            set;
        }

        ImageSource Image {
            get;
            set;
        }

        IInformationItem InformationItem {
            get;
            set;
        }

        bool ItemSelected {
            get;
            set;
        }

        /// <summary>
        /// The interface does not inherit INotifyPropertyChanged, though this event matches its
        /// signature.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        object Viewableitem {
            get;
            set;
        }
    }
}
