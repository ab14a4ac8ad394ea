/*
 * Code-behind for a room resource editor, built on the same pattern as the car editor. Initialize
 * fills the company combo box and binds the room list to the calendar manager's RoomViewable
 * collection. Three button handlers then delete, add or update a room. Edits and deletions act on
 * the CalRoomViewableItem selected in that list. A new room is registered with the information
 * manager under the chosen company and then wrapped and added to RoomViewable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Interaction logic for CarResourceDlg.xaml
    /// </summary>
    public partial class CarResourceDlg : UCtrlBase
    {
        public CarResourceDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs CalendarManager to be set by this point, because a null manager makes the
        /// RoomViewable access throw.
        /// </summary>
        protected override void Initialize()
        {
            this.cboCompanies.ItemsSource = CompanyListDataContext();
            this.lbCars.DataContext = this.CalendarManager.CarViewable;
        }

        #region gridButton_Click

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteCar();
        }

        private void ButtonSaveAsNew_Click(object sender, RoutedEventArgs e)
        {
            SaveAsNewCar();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            SaveCarChanges();
        }
        #endregion


        /// <summary>
        /// This is a soft delete: the underlying information item is only flagged IsDeleted, and
        /// its wrapper is dropped from RoomViewable so the list stops showing it. Nothing happens
        /// when no entry is selected or the selection is not a CalRoomViewableItem.
        /// </summary>
        private void DeleteCar()
        {
            CalCarViewableItem carViewable = lbCars.SelectedItem as CalCarViewableItem;
            if (carViewable != null)
            {
                carViewable.InfoItem.IsDeleted = true;
                this.CalendarManager.CarViewable.Remove(carViewable);
            }
        }

        /// <summary>
        /// Builds a new room item only when ParentItem yields a company item for the combo box;
        /// otherwise it asks the user to pick one.
        /// </summary>
        private void SaveAsNewCar()
        {
            IInformationManager im = InformationManager.GetInstance();
            IInformationItem parentItemOfCar = ParentItem(this.cboCompanies);
            if (parentItemOfCar != null)
            {
                IInformationItemType carType = TypeFromInformationManager(im, CalTypes.CarType);
                IInformationItem newCar = new InformationItem(carType.Name, carType);
                // The "N" format gives 32 hex digits without hyphens, so the ID is "Room_"
                // followed by 32 hex characters, 37 characters in all.
                newCar.ID = "CAR_" + newCar.Guid.ToString("N");
                newCar.SetValue("CarName", this.textName.Text);
                newCar.SetValue("CarNo", this.textNumber.Text);
                newCar.SetValue("CarColour", this.textColour.Text);

                // The item goes into the information manager under the company first; only then is
                // it wrapped and appended to RoomViewable so the bound list shows it.
                im.AddItem(parentItemOfCar, newCar);

                CalCarViewableItem carViewable = new CalCarViewableItem(newCar);
                this.CalendarManager.CarViewable.Add(carViewable);
            }
            else
            {
                // The dialog's window is used as the message box owner when there is one. If the
                // control is not hosted in a window, GetWindow returns null and an ownerless box
                // is shown instead.
                Window win = Window.GetWindow(this);
                if (win != null)
                {
                    MessageBox.Show(win, "Please select a company");
                }
                else
                {
                    MessageBox.Show("Please select a company");
                }
            }
        }

        /// <summary>
        /// Copies the text box contents onto the selected wrapper's properties and creates no new
        /// item. Nothing happens when nothing is selected.
        /// </summary>
        private void SaveCarChanges()
        {
            CalCarViewableItem carViewable = lbCars.SelectedItem as CalCarViewableItem;
            if (carViewable != null)
            {
                carViewable.CarName = this.textName.Text;
                carViewable.CarNo = this.textNumber.Text;
                carViewable.CarColour = this.textColour.Text;
            }
        }
    }
}
