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
    /// Interaction logic for RoomResourceDlg.xaml
    /// </summary>
    public partial class RoomResourceDlg : UCtrlBase
    {
        public RoomResourceDlg()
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
            this.lbRooms.DataContext = this.CalendarManager.RoomViewable;
        }

        #region gridButton_Click

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteRoom();
        }

        private void ButtonSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAsNewRoom();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            SaveRoomChanges();
        }
        #endregion


        /// <summary>
        /// This is a soft delete: the underlying information item is only flagged IsDeleted, and
        /// its wrapper is dropped from RoomViewable so the list stops showing it. Nothing happens
        /// when no entry is selected or the selection is not a CalRoomViewableItem.
        /// </summary>
        private void DeleteRoom()
        {
            CalRoomViewableItem roomViewable = lbRooms.SelectedItem as CalRoomViewableItem;
            if (roomViewable != null)
            {
                roomViewable.InfoItem.IsDeleted = true;
                this.CalendarManager.RoomViewable.Remove(roomViewable);
            }
        }

        /// <summary>
        /// Builds a new room item only when ParentItem yields a company item for the combo box;
        /// otherwise it asks the user to pick one.
        /// </summary>
        private void SaveAsNewRoom()
        {
            IInformationManager im = InformationManager.GetInstance();
            IInformationItem parentItemOfRoom = ParentItem(this.cboCompanies);
            if (parentItemOfRoom != null)
            {
                IInformationItemType roomType = TypeFromInformationManager(im, CalTypes.RoomType);
                IInformationItem newRoom = new InformationItem(roomType.Name, roomType);
                // The "N" format gives 32 hex digits without hyphens, so the ID is "Room_"
                // followed by 32 hex characters, 37 characters in all.
                newRoom.ID = "Room_" + newRoom.Guid.ToString("N");
                newRoom.SetValue("RoomName", this.TextRoomName.Text);
                newRoom.SetValue("RoomNo", this.TextRoomNo.Text);

                // The item goes into the information manager under the company first; only then is
                // it wrapped and appended to RoomViewable so the bound list shows it.
                im.AddItem(parentItemOfRoom, newRoom);

                CalRoomViewableItem roomViewable = new CalRoomViewableItem(newRoom);
                this.CalendarManager.RoomViewable.Add(roomViewable);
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
        /// Copies the text box contents onto the selected wrapper's RoomName and RoomNo and creates
        /// no new item. Nothing happens when nothing is selected.
        /// </summary>
        private void SaveRoomChanges()
        {
            CalRoomViewableItem roomViewable = lbRooms.SelectedItem as CalRoomViewableItem;
            if (roomViewable != null)
            {
                roomViewable.RoomName = this.TextRoomName.Text;
                roomViewable.RoomNo = this.TextRoomNo.Text;
            }
        }
    }
}
