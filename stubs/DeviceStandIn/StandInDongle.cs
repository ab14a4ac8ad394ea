// Stands in for the Bluetooth adapter on a serial port and the devices in its radio range. In
// command mode it echoes each CR LF line and answers it (LIST, SET CONTROL CONFIG, SET BT AUTH,
// SET BT PAIR, INQUIRY, IC, NAME, CALL, CLOSE, SELECT, RESET; anything else SYNTAX ERROR). A
// CALL to a device in range opens the link: DSR goes low and the port is then passed through to
// the device until DTR is pulsed low (back to command mode, "READY.") or the link drops (DSR
// high).
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceStandIn
{
    public class StandInDongle : StandInPeer
    {
        /// <summary>Class of device the inquiry reports for every device.</summary>
        public const string CLASS_OF_DEVICE = "5a020c";

        private readonly List<StandInDevice> devices = new List<StandInDevice>();
        private readonly StringBuilder line = new StringBuilder();
        private string controlConfig = "0000 0000";
        private StandInDevice linked;
        private bool dataMode;
        private bool dtrLow;

        public List<StandInDevice> DevicesInRange
        {
            get { return devices; }
        }

        public string ControlConfig
        {
            get { return controlConfig; }
        }

        /// <summary>The pin set by SET BT AUTH; null while authentication is off.</summary>
        public string AuthPin { get; private set; }

        public StandInDevice Linked
        {
            get { return linked; }
        }

        public override void OnOpen()
        {
            line.Length = 0;
            Port.SetPins(linked == null);
        }

        public override void OnDtr(bool high)
        {
            if (!high)
            {
                dtrLow = true;
            }
            else if (dtrLow)
            {
                dtrLow = false;
                dataMode = false;
                line.Length = 0;
                Reply("READY.");
            }
        }

        /// <summary>
        /// The radio link breaks, e.g. the device went out of range.
        /// </summary>
        public void DropLink()
        {
            if (linked == null)
                return;
            linked.Output = null;
            linked = null;
            dataMode = false;
            Port.SetPins(true);
        }

        public override void Receive(byte[] data)
        {
            if (dataMode)
            {
                linked.Receive(data);
                return;
            }
            foreach (byte b in data)
            {
                line.Append((char)b);
                string text = line.ToString();
                if (text.EndsWith("\r\n"))
                {
                    line.Length = 0;
                    Command(text.Substring(0, text.Length - 2));
                }
            }
        }

        private void Reply(string text)
        {
            Port.Deliver(Encoding.ASCII.GetBytes(text + "\r\n"));
        }

        private StandInDevice Find(string address)
        {
            foreach (StandInDevice device in devices)
            {
                if (string.Equals(device.BluetoothAddress, address, StringComparison.OrdinalIgnoreCase))
                    return device;
            }
            return null;
        }

        private void Command(string cmd)
        {
            Reply(cmd);
            string[] words = cmd.Split(' ');
            switch (words[0])
            {
                case "LIST":
                    Reply("LIST " + (linked != null ? 1 : 0));
                    if (linked != null)
                        Reply("LIST 0 CONNECTED RFCOMM 320 0 0 3 8d 8d " + linked.BluetoothAddress + " 1 OUTGOING MASTER PLAIN");
                    return;
                case "SET":
                    if (cmd == "SET CONTROL CONFIG")
                    {
                        Reply("SET CONTROL CONFIG " + controlConfig);
                        return;
                    }
                    if (cmd.StartsWith("SET CONTROL CONFIG ") && words.Length == 5)
                    {
                        controlConfig = words[3] + " " + words[4];
                        return;
                    }
                    if (cmd.StartsWith("SET BT AUTH *"))
                    {
                        AuthPin = words.Length > 4 ? words[4] : null;
                        return;
                    }
                    if (cmd.StartsWith("SET BT PAIR "))
                        return;
                    break;
                case "INQUIRY":
                    // Every device here is reported with the same fixed class of device, whereas
                    // in a real Bluetooth inquiry each responding device gives its own class of
                    // device.
                    foreach (StandInDevice device in devices)
                        Reply("INQUIRY_PARTIAL " + device.BluetoothAddress + " " + CLASS_OF_DEVICE);
                    Reply("INQUIRY " + devices.Count);
                    foreach (StandInDevice device in devices)
                        Reply("INQUIRY " + device.BluetoothAddress + " " + CLASS_OF_DEVICE);
                    return;
                case "IC":
                    return;
                case "NAME":
                    if (words.Length == 2)
                    {
                        StandInDevice device = Find(words[1]);
                        if (device != null)
                            Reply("NAME " + words[1] + " \"" + device.BluetoothName + "\"");
                        else
                            Reply("NAME ERROR 0x104 " + words[1] + " HCI_ERROR_PAGE_TIMEOUT");
                        return;
                    }
                    break;
                case "CALL":
                    if (words.Length == 4)
                    {
                        Reply("CALL 0");
                        StandInDevice device = Find(words[1]);
                        if (device == null)
                        {
                            Reply("NO CARRIER 0 ERROR 406 RFC_CONNECTION_FAILED");
                            return;
                        }
                        Reply("CONNECT 0 RFCOMM 1 " + words[1]);
                        linked = device;
                        dataMode = true;
                        device.Output = new Action<byte[]>(Port.Deliver);
                        Port.SetPins(false);
                        Port.Deliver(Encoding.ASCII.GetBytes("bionic_link"));
                        return;
                    }
                    break;
                case "CLOSE":
                    if (linked != null)
                    {
                        linked.Output = null;
                        linked = null;
                        Port.SetPins(true);
                    }
                    Reply("NO CARRIER 0 ERROR 0");
                    return;
                case "SELECT":
                    if (linked != null)
                        dataMode = true;
                    return;
                case "RESET":
                    Reply("READY.");
                    return;
            }
            Reply("SYNTAX ERROR");
        }
    }
}
