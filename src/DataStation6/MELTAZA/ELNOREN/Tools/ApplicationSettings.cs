/*
 * Keeps each settings layer in memory as a DataSet whose first table row holds the values by
 * column name. The constructor loads both files. Getters read that row, setters add a string
 * column when needed and mark their layer as changed, and WriteSettings saves only changed layers.
 * A missing or unreadable file gives an empty one-row table, so reads fall back to their defaults.
 * ReadSettings discards changes that were not written.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Settings kept in one XML file in two layers: the machine layer (all users) and the user
    /// layer (current user). Callers read the machine value first and let the user value, where
    /// present, replace it.
    /// </summary>
    public interface IApplicationSettings
    {
        string PathAllUsers { get; }
        string PathCurrentUser { get; }
        string CurrentUserConfigFilePath { get; }
        void ReadSettings();
        void WriteSettings();
        string GetMachineSetting(string name);
        string GetMachineSetting(string name, string defaultValue);
        bool GetMachineSettingBoolean(string name, bool defaultValue);
        void SetMachineSetting(string name, string value);
        string GetUserSetting(string name);
        string GetUserSetting(string name, string defaultValue);
        bool GetUserSettingBool(string name, bool defaultValue);
        void SetUserSetting(string name, string value);
    }

    /// <summary>
    /// The machine layer lives under the common application data folder, the user layer under the
    /// user's application data folder, both in EvvoDor\DataStation\&lt;major.minor version&gt;.
    /// The file holds one row whose columns are the setting names.
    /// </summary>
    public class ApplicationSettings : IApplicationSettings
    {
        /// <summary>
        /// The name is given only when the file has no table; Get and Set use Tables[0] whatever it
        /// is called.
        /// </summary>
        private const string SettingsTableName = "Setting";
        private readonly string fileName;
        private DataSet machineSettings;
        private DataSet userSettings;
        /// <summary>
        /// Setters set these; ReadSettings and WriteSettings clear them.
        /// </summary>
        private bool machineChanged;
        private bool userChanged;

        /// <summary>
        /// GetEntryAssembly can return null, for example when unmanaged code started the process;
        /// the executing assembly's name then supplies the version.
        /// </summary>
        public ApplicationSettings(string fileName)
            : this((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName(), fileName)
        {
        }

        /// <summary>
        /// An assembly named Foo uses Foo.config.
        /// </summary>
        public ApplicationSettings(AssemblyName assemblyName)
            : this(assemblyName, assemblyName.Name + ".config")
        {
        }

        public ApplicationSettings(AssemblyName assemblyName, string fileName)
            : this(DefaultPath(Environment.SpecialFolder.CommonApplicationData, assemblyName),
                   DefaultPath(Environment.SpecialFolder.ApplicationData, assemblyName), fileName)
        {
        }

        public ApplicationSettings(string pathAllUsers, string pathCurrentUser, string fileName)
        {
            PathAllUsers = pathAllUsers;
            PathCurrentUser = pathCurrentUser;
            this.fileName = fileName;
            // Both layers are loaded here, so getters work at once without a separate read.
            ReadSettings();
        }

        private static string DefaultPath(Environment.SpecialFolder folder, AssemblyName assemblyName)
        {
            var version = assemblyName.Version ?? new Version(6, 0);
            return Path.Combine(Environment.GetFolderPath(folder), "EvvoDor", "DataStation", version.Major + "." + version.Minor);
        }

        public string PathAllUsers { get; private set; }

        public string PathCurrentUser { get; private set; }

        private string AllUsersConfigFilePath
        {
            get { return Path.Combine(PathAllUsers, fileName); }
        }

        public string CurrentUserConfigFilePath
        {
            get { return Path.Combine(PathCurrentUser, fileName); }
        }

        public void ReadSettings()
        {
            machineSettings = Read(AllUsersConfigFilePath);
            userSettings = Read(CurrentUserConfigFilePath);
            machineChanged = userChanged = false;
        }

        /// <summary>
        /// Writes each layer that has changed since it was read.
        /// </summary>
        public void WriteSettings()
        {
            if (machineChanged)
                Write(machineSettings, AllUsersConfigFilePath);
            if (userChanged)
                Write(userSettings, CurrentUserConfigFilePath);
            // If a Write throws, the flags stay set and a later call tries again.
            machineChanged = userChanged = false;
        }

        public string GetMachineSetting(string name)
        {
            // With a null default, a missing column or a cleared value yields null.
            return GetMachineSetting(name, null);
        }

        public string GetMachineSetting(string name, string defaultValue)
        {
            return Get(machineSettings, name, defaultValue);
        }

        public bool GetMachineSettingBoolean(string name, bool defaultValue)
        {
            return ToBool(GetMachineSetting(name), defaultValue);
        }

        public void SetMachineSetting(string name, string value)
        {
            Set(machineSettings, name, value);
            machineChanged = true;
        }

        public string GetUserSetting(string name)
        {
            return GetUserSetting(name, null);
        }

        public string GetUserSetting(string name, string defaultValue)
        {
            return Get(userSettings, name, defaultValue);
        }

        public bool GetUserSettingBool(string name, bool defaultValue)
        {
            return ToBool(GetUserSetting(name), defaultValue);
        }

        public void SetUserSetting(string name, string value)
        {
            Set(userSettings, name, value);
            userChanged = true;
        }

        private static bool ToBool(string value, bool defaultValue)
        {
            bool result;
            // TryParse ignores case and surrounding spaces: "True" and " false " parse, but null,
            // "", "yes" and "1" give defaultValue.
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        private static DataSet Read(string path)
        {
            var data = new DataSet("Settings");
            // A missing file gives an empty layer without a log entry.
            if (File.Exists(path))
            {
                try
                {
                    data.ReadXml(path);
                }
                catch (Exception e)
                {
                    OBLogger.WriteOBLog("ApplicationSettings", "Cannot read " + path + ": " + e.Message, 2);
                    // Partly read data is dropped, so a later write replaces the unreadable file
                    // with only the values set since.
                    data = new DataSet("Settings");
                }
            }
            // This guarantees the Tables[0] and Rows[0] that Get and Set index without checks.
            if (data.Tables.Count == 0)
                data.Tables.Add(SettingsTableName);
            if (data.Tables[0].Rows.Count == 0)
                data.Tables[0].Rows.Add(data.Tables[0].NewRow());
            return data;
        }

        private static void Write(DataSet data, string path)
        {
            // CreateDirectory builds the whole folder path and does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // No schema is written, so on the next read ReadXml infers the columns from the
            // elements it finds.
            data.WriteXml(path, XmlWriteMode.IgnoreSchema);
        }

        private static string Get(DataSet data, string name, string defaultValue)
        {
            var table = data.Tables[0];
            // An unknown name returns the default without adding a column.
            if (!table.Columns.Contains(name))
                return defaultValue;
            var value = table.Rows[0][name];
            // DBNull, left by Set with null, gives the default, but an empty string is returned as
            // "".
            return value == DBNull.Value ? defaultValue : value.ToString();
        }

        private static void Set(DataSet data, string name, string value)
        {
            var table = data.Tables[0];
            if (!table.Columns.Contains(name))
                table.Columns.Add(name, typeof(string));
            // The cast lets ?? store DBNull for a null value, which clears the value but keeps the
            // column.
            table.Rows[0][name] = (object)value ?? DBNull.Value;
        }
    }
}
