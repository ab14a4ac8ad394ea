using System;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// Provides information about the usage of the bluetooth dongle.
    /// </summary>
    public struct DongleCommand
    {
        /// <summary>
        /// Command string.
        /// </summary>
        public string Cmd;
        /// <summary>
        /// Accepted response string.
        /// Example:
        ///         out: SET CONTROL CONFIG 0000 1020
        ///          in: SET CONTROL CONFIG 1 5 512 10400
        /// "SET CONTROL CONFIG" is the accepted response.
        /// </summary>
        public string CmdAccepted;
        /// <summary>
        /// Expected response. If not empty string, this text must be responsed from the dongle.
        /// </summary>
        public string ExpectedFb;
        /// <summary>
        /// Response timeout.
        /// </summary>
        public int Timeout;
        /// <summary>
        /// Accepted after command echo.
        /// </summary>
        public bool AcceptedAfterEcho;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cmd">Command.</param>
        /// <param name="acceptedAfterEcho">Command accepted after echo response.</param>
        /// <param name="cmdAccepted">Accepted response string.</param>
        /// <param name="exptectedFb">Expect response.</param>
        /// <param name="timeout">Response timeout.</param>
        public DongleCommand(string cmd, bool acceptedAfterEcho, string cmdAccepted, string exptectedFb, int timeout)
        {
            Cmd = cmd;
            CmdAccepted = cmdAccepted;
            ExpectedFb = exptectedFb;
            Timeout = timeout;
            AcceptedAfterEcho = acceptedAfterEcho;
        }
    }

    /// <summary>
    /// Provides dongle commands and default response for bluetooth communication
    /// handling.
    /// </summary>
    public static class DongleCommands
    {
        /// <summary>Placeholder for bluetooth addresses.</summary>
        public const string AddrPlaceHolder = "BluetoothAddress";
        /// <summary>Placeholder for authentification pin.</summary>
        public const string PinPlaceHolder = "Pin";
        /// <summary>Dongle command not accepted because of invalid syntax.</summary>
        public const string SyntaxError = "SYNTAX ERROR";
        /// <summary>First command response of inquiry command.</summary>
        public const string InquiryPartial = "INQUIRY_PARTIAL";
        /// <summary>Last command response of inquiry command.</summary>
        public const string Inquiry = "INQUIRY";
        /// <summary>Name requested.</summary>
        public const string Name = "NAME";
        /// <summary>Name not found.</summary>
        public const string NameError = "NAME ERROR";
        /// <summary>
        /// Factory new bluetooth dongle default response. Device name is set to
        /// bionic_link which is default.
        /// </summary>
        public const string BionicLink = "bionic_link";
        /// <summary>
        /// Missing connection key error code.
        /// </summary>
        public const string KeyMissing = "NO CARRIER 0 ERROR c02 RFC_CONNECTION_KEY_MISSING";
        /// <summary>
        /// Empty struct.
        /// </summary>
        public static DongleCommand NoCmd = new DongleCommand("", false, "", "", 1000);
        /// <summary>
        /// Command for inquiry of bluetooth addresses.
        /// Response at the end of the inquiry will be "INQUIRY 5 00:07:80:4C:90:8F" for
        /// five addresses found.
        /// </summary>
        public static DongleCommand InquiryAddress = new DongleCommand("INQUIRY 5", false, "", "INQUIRY_PARTIAL", 20000);
        /// <summary>
        /// Cancel/stop current inquiry.
        /// </summary>
        public static DongleCommand InquiryCancel = new DongleCommand("IC", true, "", "", 3000);
        /// <summary>
        /// Command to request bluetooth name from bluetooth address.
        /// </summary>
        /// <example>GetName.Cmd.Replace(DongleCommands.AddrPlaceHolder, string address)</example>
        public static DongleCommand GetName = new DongleCommand("NAME BluetoothAddress", false, "", "NAME BluetoothAddress", 10000);
        /// <summary>
        /// Command to list remote devices.
        /// Response will be "LIST 0" if no remote host is connected to the dongle, else reponse
        /// will be "LIST 1 A01165E20115 00:07:80:4C:90:8F".
        /// </summary>
        public static DongleCommand List = new DongleCommand("LIST", false, "", "LIST 0", 1000);
        /// <summary>
        /// Command to reset the bluetooth dongle.
        /// Response will be "READY." which is the command prompt.
        /// </summary>
        public static DongleCommand Reset = new DongleCommand("RESET", false, "", "READY.", 2000);
        /// <summary>
        /// Command to call remote connection (device). Known bluetooth address is necessary to 
        /// create the connection.
        /// </summary>
        /// <example>CallAddress.Cmd.Replace(DongleCommands.AddrPlaceHolder, string address).</example>
        public static DongleCommand CallAddress = new DongleCommand("CALL BluetoothAddress 1101 RFCOMM", false, "CALL 0", "CONNECT 0 RFCOMM 1 BluetoothAddress", 7500);
        /// <summary>
        /// Command to close the remote connection (device).
        /// If remote connection is closed response will be "NO CARRIER" else "OK".
        /// </summary>
        public static DongleCommand CloseConnection = new DongleCommand("CLOSE 0", false, "", "NO CARRIER", 1000);
        /// <summary>
        /// Command to disable authentification.
        /// Authentification must be disabled to prepare the dongle for a new pairing.
        /// </summary>
        public static DongleCommand AuthentificationOff = new DongleCommand("SET BT AUTH *", false, "", "", 1000);
        /// <summary>
        /// Command to set an pairing identifier.
        /// </summary>
        /// <example>AuthentificationPin.Cmd.Replace(DongleCommands.PinPlaceHolder, string pin).</example>
        public static DongleCommand AuthentificationPin = new DongleCommand("SET BT AUTH * Pin", false, "", "", 1000);
        /// <summary>
        /// Command to switch to dongle consol mode.
        /// </summary>
        public static DongleCommand SwitchToCmdMode = new DongleCommand("", false, "", "READY.", 1000);
        /// <summary>
        /// Command to switch to data mode.
        /// </summary>
        public static DongleCommand SwitchToDataMode = new DongleCommand("SELECT 0", true, "", "", 1000);
        /// <summary>
        /// Command to read dongle's control configuration (read config).
        /// </summary>
        public static DongleCommand ReadControlConfig = new DongleCommand("SET CONTROL CONFIG", false, "", "SET CONTROL CONFIG 0000 1020", 1000);
        /// <summary>
        /// Command to write dongle's control configuration (write config)
        /// Reconfigures the communicaton parameters of the bluetooth dongle.
        /// Dongle must be rebooted, warm or hard reset.
        /// </summary>
        public static DongleCommand WirteControlConfig = new DongleCommand("SET CONTROL CONFIG 0000 1020", true, "", "", 1000);
        /// <summary>
        /// Command to pair to a known bluetooth address
        /// </summary>
        public static DongleCommand SetBtPair = new DongleCommand("SET BT PAIR BluetoothAddress", true, "", "", 1000);
    }
}
