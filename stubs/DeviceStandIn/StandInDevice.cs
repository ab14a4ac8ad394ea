// Stands in for a prosthesis device. It speaks the standard protocol: a length byte (payload
// plus one), the payload, and the 8-bit sum of length and payload. It answers the alive command
// "v" with its version string, "W addr value" by storing value (answer W 0), "R addr" with the
// stored value (answer R addr value), and any other command with that command byte and 0xFF.
// While Silent it takes commands but answers none, like a device switched off. The FAPI commands
// of the hand prostheses (program values, blocks, TMEM, battery, signals) are in StandInDeviceFapi.cs.
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceStandIn
{
    public partial class StandInDevice : StandInPeer
    {
        private readonly List<byte> received = new List<byte>();
        private readonly byte[] memory = new byte[256];
        private string version;

        public StandInDevice(string bluetoothName, string bluetoothAddress, string version)
        {
            BluetoothName = bluetoothName;
            BluetoothAddress = bluetoothAddress;
            this.version = version;
        }

        public string BluetoothName { get; private set; }
        public string BluetoothAddress { get; private set; }
        public bool Silent { get; set; }

        /// <summary>
        /// Where the device's bytes go: the port it is cabled to, or the adapter's radio link.
        /// </summary>
        public Action<byte[]> Output { get; set; }

        /// <summary>
        /// Frames a payload as the device sends it.
        /// </summary>
        public static byte[] Frame(byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 2];
            frame[0] = (byte)(payload.Length + 1);
            Array.Copy(payload, 0, frame, 1, payload.Length);
            byte sum = 0;
            for (int i = 0; i < frame.Length - 1; i++)
                sum += frame[i];
            frame[frame.Length - 1] = sum;
            return frame;
        }

        public override void Receive(byte[] data)
        {
            received.AddRange(data);
            while (received.Count > 0)
            {
                int len = received[0];
                if (len < 2)
                {
                    received.RemoveAt(0);
                    continue;
                }
                if (received.Count < len + 1)
                    return;
                byte sum = 0;
                for (int i = 0; i < len; i++)
                    sum += received[i];
                if (sum != received[len])
                {
                    received.RemoveAt(0);
                    continue;
                }
                byte[] payload = received.GetRange(1, len - 1).ToArray();
                received.RemoveRange(0, len + 1);
                byte[] answer = Answer(payload);
                if (!Silent)
                    Send(Frame(answer));
            }
        }

        private byte[] Answer(byte[] cmd)
        {
            switch ((char)cmd[0])
            {
                case 'v':
                    return Encoding.ASCII.GetBytes(version);
                case 'W':
                    if (cmd.Length == 3)
                    {
                        memory[cmd[1]] = cmd[2];
                        return new byte[] { cmd[0], 0 };
                    }
                    break;
                case 'R':
                    if (cmd.Length == 2)
                        return new byte[] { cmd[0], cmd[1], memory[cmd[1]] };
                    break;
            }
            return AnswerFapi(cmd) ?? new byte[] { cmd[0], 0xFF };
        }

        public void Send(byte[] data)
        {
            if (Output != null)
                Output(data);
            else if (Port != null)
                Port.Deliver(data);
        }
    }
}
