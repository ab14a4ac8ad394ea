/*
 * Edits calendar view options through a CalSettings object that serves as the form's DataContext,
 * so the controls bind to it rather than to the editor. InitialiseAdditional sets the labels,
 * creates the settings object, routes its RequestSetting and SetSetting events into the editor's
 * own setting store, and then loads it. Reads use GetSetting with the caller's default. Each write
 * is stored and saved at once for the source named in the event. HandleSaveComplete asks
 * CalSettings to save all its values and then saves the ApplicationUser source again.
 */
using MELTAZA.ELNOREN.Data;
namespace MELTAZA.ELNOREN.Editors {
    using System.Windows;
    using System.Windows.Controls;
    using System.Globalization;
    using MELTAZA.ELNOREN.Calendar;
    using System;

    public partial class CalendarViewOptionEditor : DocumentEditor
    {
        /// <summary>
        /// Assigned only in InitialiseAdditional, so HandleSaveComplete must not run before
        /// initialisation.
        /// </summary>
        private MELTAZA.ELNOREN.Calendar.CalSettings calendarSettings;

        public CalendarViewOptionEditor()
        {
            this.InitializeComponent();
        }

        #region Meta Data
        public override string EditorName
        {
            get
            {
                return "CalendarViewOptionEditor";
            }
        }
        public override string DisplayName
        {
            get
            {
                return base.GetTranslation(99019, "Calendar View");
            }
        }
        public override string GroupDisplayName
        {
            get {
                return base.GetTranslation(99015, "Standard Data Station Options");
            }
        }
        protected override string TextDBPath
        {
            get {
                return "DS6.dat";
            }
        }

        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                return false;
            }
        }
        protected override bool UseDefaultEditorSpecificBinding
        {
            get {
                return false;
            }
        }
        #endregion


        protected override bool InitialiseAdditional()
        {
            bool result = base.InitialiseAdditional();

            Label1.Content = base.GetTranslation(99200, "Worktime start hour");
            Label2.Content = base.GetTranslation(99201, "Worktime end hour");
            Label3.Content = base.GetTranslation(99202, "Disable Reminder");
            Label4.Content = base.GetTranslation(99203, "Max all day items");
            Label5.Content = base.GetTranslation(99204, "Reminders check interval");
            Label6.Content = base.GetTranslation(99205, "Twelve Hour Format");
            

            // The settings object is given the ApplicationUser source with continuous saving off,
            // and saving is triggered from HandleSaveComplete.
            calendarSettings = new MELTAZA.ELNOREN.Calendar.CalSettings();
            calendarSettings.SettingSource = SettingSource.ApplicationUser;
            calendarSettings.SaveSettingsContinuously = false;

            // Both handlers are attached before LoadSettings, so any requests raised while loading
            // reach the editor's store.
            calendarSettings.RequestSetting += new EventHandler<SettingEventArgs>(settings_RequestSetting);
            calendarSettings.SetSetting += new EventHandler<SettingEventArgs>(settings_SetSetting);
            calendarSettings.LoadSettings();

            this.DataContext = calendarSettings;

            // Both day pickers list the current culture's day names, which
            // DateTimeFormatInfo.DayNames orders from Sunday.
            this.cboFirstDayOfWeek.ItemsSource = DateTimeFormatInfo.CurrentInfo.DayNames;
            this.cboFirstWeekEndDay.ItemsSource = DateTimeFormatInfo.CurrentInfo.DayNames;

            // In classic mode the editor marks itself unavailable and reports the change under the
            // "EditorAvailability" key.
            if (this.IsClassicMode)
            {
                this.EditorAvailable = false;
                this.ReportStatusChanged("EditorAvailability");
            }                
            return result;
        }

        void settings_SetSetting(object sender, SettingEventArgs e)
        {
            // Each change is written and its source saved immediately, independent of the editor's
            // own save.
            SetSetting(e.SettingName, e.SettingValue, e.SettingSource);
            SaveSettings(e.SettingSource);
        }

        void settings_RequestSetting(object sender, SettingEventArgs e)
        {
            SettingSource sourceUsed;
            // The source the value came from is discarded; only the value goes back to
            // CalSettings.
            e.SettingValue = GetSetting(e.SettingName, e.SettingDefaultValue, out sourceUsed);
        }


        public override void HandleSaveComplete()
        {
            base.HandleSaveComplete();
            // CalSettings saves first, and then the ApplicationUser source is saved.
            this.calendarSettings.SaveAllSettings();
            SaveSettings(SettingSource.ApplicationUser);
        }
    }
}
