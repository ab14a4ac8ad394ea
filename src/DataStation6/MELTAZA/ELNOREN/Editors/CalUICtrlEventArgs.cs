using System;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// A request to read (SettingValue is filled in by the handler, SettingDefaultValue when there
    /// is none) or to write one setting.
    /// </summary>
    public class SettingEventArgs : EventArgs
    {
        public SettingEventArgs(string settingName, object value, SettingSource settingSource)
        {
            SettingName = settingName;
            SettingValue = value;
            SettingDefaultValue = value;
            SettingSource = settingSource;
        }

        public string SettingName { get; private set; }
        public object SettingValue { get; set; }
        public object SettingDefaultValue { get; private set; }
        public SettingSource SettingSource { get; private set; }
    }

    /// <summary>
    /// Asks the host to close the plugin or the application.
    /// </summary>
    public class RequestCloseEventArg : EventArgs
    {
        public RequestCloseEventArg(bool discardChanges)
        {
            DiscardChanges = discardChanges;
        }

        public bool DiscardChanges { get; private set; }
    }

    /// <summary>
    /// Asks the host to save an information item.
    /// </summary>
    public class RequestSaveEventArg : EventArgs
    {
        public RequestSaveEventArg(IInformationItem itemToSave, bool saveSubItems, bool suppressValidityCheck)
        {
            ItemToSave = itemToSave;
            SaveSubItems = saveSubItems;
            SuppressValidityCheck = suppressValidityCheck;
        }

        public IInformationItem ItemToSave { get; private set; }
        public bool SaveSubItems { get; private set; }
        public bool SuppressValidityCheck { get; private set; }
    }
}
