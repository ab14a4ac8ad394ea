/*
 * Groups, as compile-time string constants, the data keys, the item type and property names, and
 * the action types exchanged with the legacy application plugin, so callers share one spelling of
 * each. Because they are const, each value is copied into every assembly that uses it, and a
 * changed value takes effect there only after that assembly is rebuilt.
 */
namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Keys of the action and response data the legacy application plugin exchanges with the shell;
    /// each is the string the shell side reads or writes.
    /// </summary>
    public static class PluginDataStrings
    {
        /// <summary>
        /// Same text as PropertyStrings.AppName but a separate constant, so editing one leaves the
        /// other unchanged.
        /// </summary>
        public const string AppName = "AppName";
        public const string CountryIDKey = "CountryID";
        public const string DeviceGUIDKey = "DeviceGUID";
        /// <summary>
        /// Same text as PropertyStrings.DeviceDataType.
        /// </summary>
        public const string DeviceKey = "Device";
        public const string DeviceParameterKey = "DeviceParameter";
        public const string DeviceTypeParametersKey = "DeviceTypeParameters";
        public const string DocumentTypeKey = "DocumentType";
        /// <summary>
        /// Each action type value here is the constant name without its ActionType suffix:
        /// GetControlActionType is "GetControl" and InitialiseActionType is "Initialise".
        /// </summary>
        public const string GetControlActionType = "GetControl";
        public const string GroupCountKey = "GroupCount";
        public const string HideJobsLevel = "HideJobsLevel";
        public const string ImportTypeKey = "ImportType";
        public const string ImportedItemsKey = "ImportedItems";
        public const string InitialiseActionType = "Initialise";
        public const string JobGUIDKey = "JobGUID";
        /// <summary>
        /// MessageIDKey and MsgIDKeyPrefix hold the same text, "MessageID", so changing only one
        /// makes them differ.
        /// </summary>
        public const string MessageIDKey = "MessageID";
        /// <summary>
        /// The name is abbreviated, but the value is spelled out as "MessageCount".
        /// </summary>
        public const string MsgCountKey = "MessageCount";
        public const string MsgHasActionIfClickedKeyPrefix = "HasActionIfClicked";
        public const string MsgIDKeyPrefix = "MessageID";
        public const string MsgKeyPrefix = "Message";
        public const string PrefersClassicKey = "PrefersClassic";
        /// <summary>
        /// The four SmartGroup prefixes correspond to ISmartGroup's Checkers, DisplayName, Guid and
        /// Name members.
        /// </summary>
        public const string SmartGroupContentCheckerKeyPrefix = "SmartGroupContentChecker";
        public const string SmartGroupDisplayNameKeyPrefix = "SmartGroupDisplayName";
        public const string SmartGroupGUIDKeyPrefix = "SmartGroupGUID";
        public const string SmartGroupNameKeyPrefix = "SmartGroupName";
    }

    /// <summary>
    /// Names of the information item types and properties the legacy application plugin reads and sets.
    /// </summary>
    public static class PropertyStrings
    {
        public const string AppName = "AppName";
        public const string ContentDefinitionDataType = "ContentDefinition";
        public const string CreatedByB1 = "CreatedByB1";
        public const string DeviceDataType = "Device";
        public const string DeviceTypeProperty = "DeviceType";
        public const string IconID = "IconID";
        public const string Indication = "Indication";
        public const string IsCustom = "IsCustom";
        public const string JobDataType = "Job";
        public const string JobType = "JobType";
        public const string LegacyAppVersion = "LegacyAppVersion";
        public const string LegacyDeviceType = "LegacyDeviceType";
        public const string OrderDataType = "Order";
        public const string OrderedByApp = "OrderedByApp";
        public const string TargetsDS6 = "TargetsDS6";
        public const string Type = "Type";
    }

    /// <summary>
    /// The action types the shell sends to the legacy application plugin.
    /// </summary>
    public static class LegacyAppStrings
    {
        /// <summary>
        /// As in PluginDataStrings, each value equals its constant name minus the ActionType
        /// suffix.
        /// </summary>
        public const string CheckAndPromptForNewDeviceTypeActionType = "CheckAndPromptForNewDeviceType";
        public const string GetWarningMessagesActionType = "GetWarningMessages";
        public const string PerformWarningActionActionType = "PerformWarningAction";
        public const string ProcessDataSilentlyActionType = "ProcessDataSilently";
        public const string ProcessImportedDataActionType = "ProcessImportedData";
    }
}
