/*
 * A window that hosts either the room or the car resource editor, chosen by a ResourceDlgs value.
 * It hands its calendar manager on to whichever editor it holds.
 */
using System.Windows;
using System.Windows.Controls;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Interaction logic for ResourceWin.xaml
    /// </summary>
    public partial class ResourceWin : Window
    {
        private CalManager calMng;

        public ResourceWin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any other ResourceDlgs value leaves Content unchanged, so the CalendarManager setter may
        /// then find no UCtrlBase to forward to.
        /// </summary>
        public ResourceWin(ResourceDlgs whichDialog) : this()
        {
            switch (whichDialog)
            {
                case ResourceDlgs.Room:
                    this.Content = new RoomResourceDlg();
                    break;
                case ResourceDlgs.Car:
                    this.Content = new CarResourceDlg();
                    break;
                default:
                    break;
            }
        }

        public CalManager CalendarManager
        {
            get
            {
                return this.calMng;
            }
            // Setting the manager after construction pushes it into the hosted editor. When
            // Content is not a UCtrlBase, the cast yields null and only the field is stored.
            set 
            {
                this.calMng = value;
                UCtrlBase uc = this.Content as UCtrlBase;
                if (uc != null)
                    uc.CalendarManager = this.calMng;
            }
        }
    }
}
