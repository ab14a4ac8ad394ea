/*
 * Reads and writes INI file values through the Windows profile functions in kernel32, on the
 * single file named by Path. Both operations first check that Path is non-empty and names an
 * existing file; if not, writes do nothing and reads return the caller's default.
 */
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace MELTAZA.ELNOREN.Registration
{
    public class IniFileReader
    {
        //constructor
        public IniFileReader() { }

        /// <summary>
        /// The path is stored as given and is only checked when a read or write is attempted.
        /// </summary>
        public IniFileReader(string path)
        {
            Path = path;
        }

        //write method
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key,
        string val, string filePath);

        //read method
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def,
            StringBuilder retVal, int size, string filePath);

        public string Path { get; set; }

        //write value
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // A missing file is not created here; the write is skipped without any error.
            if (!string.IsNullOrEmpty(Path) && File.Exists(Path))
                WritePrivateProfileString(Section, Key, Value, this.Path);
        }

        //read value
        public string IniReadValue(string Section, string Key, string defValue)
        {
            // The native call gets the same 255 size, so longer values come back cut short.
            var temp = new StringBuilder(255);

            if (!string.IsNullOrEmpty(Path) && File.Exists(Path))
                GetPrivateProfileString(Section, Key, "", temp, 255, this.Path);
            
            // The buffer stays empty if the call was skipped or the key is missing, because the
            // native default is an empty string; a stored empty value also falls back to defValue.
            var retval = temp.ToString();

            //return default if value is empty
            if (string.IsNullOrEmpty(retval))
                retval = defValue;

            return retval;
        }
    }
}
