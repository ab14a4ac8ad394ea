namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The database connection one application uses on this machine: server, user and the password
    /// DES-encrypted (OBDesCrypto, Base64), or the default connection.
    /// </summary>
    public class AppDBConnectionSetting
    {
        public string DBConnectionID { get; set; }

        public string DBConnectionDisplayName { get; set; }

        public string Server { get; set; }

        public string User { get; set; }

        public string PasswordEnc { get; set; }

        public bool UseDefaultConnectionSettings { get; set; }
    }
}
