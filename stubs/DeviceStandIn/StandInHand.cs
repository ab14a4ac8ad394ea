// Stands in for a hand prosthesis that speaks the FAPI commands (073 FAPIComLayer, 005
// GARMENIXCommunication), framed like StandInDevice: 'v' -> version; 'g' cmd sel -> 'g' cmd sel lo hi;
// 's' cmd sel lo hi -> 's' cmd sel 0; 'm' cmd -> 'm' cmd block; 'M' cmd block -> 'M' cmd 0;
// 't' section -> 't' section 64 bytes; 'T' section 64 bytes -> 'T' section 0; 'a' -> 'a' battery;
// 'h' -> 'h' side mounted; 'c' -> 'c' factor(uV, 16 bit) offset(16 bit); 'e' index -> 'e' index
// 33-byte record; 'd' -> 'd' and the current signal block; 'f' -> 'f' 0 (values and blocks back to
// those it was given at first). It keeps what it is sent and answers with what it holds; a command it
// has nothing for is refused (command byte, 0xFF).
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceStandIn
{
    public class StandInHand : StandInPeer
    {
        public const int TMEM_SECTION_SIZE = 64;
        public const int ERROR_RECORD_SIZE = 33;

        private readonly List<byte> received = new List<byte>();
        private Dictionary<int, ushort> factoryValues;
        private Dictionary<byte, byte[]> factoryBlocks;

        public StandInHand(string version)
        {
            Version = version;
            Values = new Dictionary<int, ushort>();
            Blocks = new Dictionary<byte, byte[]>();
            Tmem = new byte[4 * TMEM_SECTION_SIZE];
            for (int i = 0; i < Tmem.Length; i++)
                Tmem[i] = 0xFF;
            ErrorRecords = new List<byte[]>();
            Signal = new byte[11];
            Battery = 100;
            Mounted = true;
            MicrovoltsPerCount = 1758;
        }

        public string Version { get; private set; }
        /// <summary>Values by command and selector (cmd &lt;&lt; 8 | sel).</summary>
        public Dictionary<int, ushort> Values { get; private set; }
        /// <summary>Blocks by command.</summary>
        public Dictionary<byte, byte[]> Blocks { get; private set; }
        /// <summary>The four TMEM sections (empty: all 0xFF).</summary>
        public byte[] Tmem { get; private set; }
        public List<byte[]> ErrorRecords { get; private set; }
        /// <summary>The dump block (EMG1, EMG2, battery, speed, wrist rotation, ...).</summary>
        public byte[] Signal { get; set; }
        public byte Battery { get; set; }
        /// <summary>The side byte of the hand-info answer (0 left, 1 right).</summary>
        public byte Side { get; set; }
        public bool Mounted { get; set; }
        public ushort MicrovoltsPerCount { get; set; }
        public ushort Offset { get; set; }
        public bool Silent { get; set; }

        public static int Key(byte cmd, byte sel)
        {
            return (cmd << 8) | sel;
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
                if (!Silent && Port != null)
                    Port.Deliver(StandInDevice.Frame(answer));
            }
        }

        private byte[] Answer(byte[] cmd)
        {
            if (factoryValues == null)
            {
                factoryValues = new Dictionary<int, ushort>(Values);
                factoryBlocks = new Dictionary<byte, byte[]>(Blocks);
            }
            byte[] refused = { cmd[0], 0xFF };
            ushort value;
            byte[] block;
            switch ((char)cmd[0])
            {
                case 'v':
                    return Encoding.ASCII.GetBytes(Version);
                case 'g':
                    if (cmd.Length != 3 || !Values.TryGetValue(Key(cmd[1], cmd[2]), out value))
                        return refused;
                    return new byte[] { cmd[0], cmd[1], cmd[2], (byte)value, (byte)(value >> 8) };
                case 's':
                    if (cmd.Length != 5)
                        return refused;
                    Values[Key(cmd[1], cmd[2])] = (ushort)(cmd[3] | (cmd[4] << 8));
                    return new byte[] { cmd[0], cmd[1], cmd[2], 0 };
                case 'm':
                    if (cmd.Length != 2 || !Blocks.TryGetValue(cmd[1], out block))
                        return refused;
                    return Concat(new byte[] { cmd[0], cmd[1] }, block);
                case 'M':
                    if (cmd.Length < 3)
                        return refused;
                    block = new byte[cmd.Length - 2];
                    Array.Copy(cmd, 2, block, 0, block.Length);
                    Blocks[cmd[1]] = block;
                    return new byte[] { cmd[0], cmd[1], 0 };
                case 't':
                    if (cmd.Length != 2 || cmd[1] >= 4)
                        return refused;
                    block = new byte[TMEM_SECTION_SIZE];
                    Array.Copy(Tmem, cmd[1] * TMEM_SECTION_SIZE, block, 0, TMEM_SECTION_SIZE);
                    return Concat(new byte[] { cmd[0], cmd[1] }, block);
                case 'T':
                    if (cmd.Length != 2 + TMEM_SECTION_SIZE || cmd[1] >= 4)
                        return refused;
                    Array.Copy(cmd, 2, Tmem, cmd[1] * TMEM_SECTION_SIZE, TMEM_SECTION_SIZE);
                    return new byte[] { cmd[0], cmd[1], 0 };
                case 'a':
                    return new byte[] { cmd[0], Battery };
                case 'h':
                    return new byte[] { cmd[0], Side, (byte)(Mounted ? 1 : 0) };
                case 'c':
                    return new byte[] { cmd[0], (byte)MicrovoltsPerCount, (byte)(MicrovoltsPerCount >> 8), (byte)Offset, (byte)(Offset >> 8) };
                case 'e':
                    if (cmd.Length != 2)
                        return refused;
                    block = cmd[1] < ErrorRecords.Count ? ErrorRecords[cmd[1]] : new byte[ERROR_RECORD_SIZE];
                    return Concat(new byte[] { cmd[0], cmd[1] }, block);
                case 'd':
                    return Concat(new byte[] { cmd[0] }, Signal);
                case 'f':
                    Values = new Dictionary<int, ushort>(factoryValues);
                    Blocks = new Dictionary<byte, byte[]>(factoryBlocks);
                    return new byte[] { cmd[0], 0 };
            }
            return refused;
        }

        private static byte[] Concat(byte[] head, byte[] tail)
        {
            byte[] all = new byte[head.Length + tail.Length];
            Array.Copy(head, all, head.Length);
            Array.Copy(tail, 0, all, head.Length, tail.Length);
            return all;
        }
    }
}
