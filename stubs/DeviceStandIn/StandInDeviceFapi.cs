// Stands in for the FAPI side of a hand prosthesis (the commands of the FAPI com layer, 073
// FAPIComLayer/FAPI.cs): it keeps program values by command and selector ('g' reads, 's' writes),
// byte blocks such as the switch matrices ('m', 'M'), 64-byte TMEM sections 0 to 4 ('t', 'T'; the
// GARMENIX hand numbers its four blocks 0-3 by address, the PHS hand 1-4), error records ('e'), and
// answers battery ('a'), hand side ('h'), calibration ('c'), factory reset ('f', back to
// FactoryValues) and one signal block for the dump ('d': EMG1, EMG2, battery, speed, wrist rotation).
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
    public partial class StandInDevice
    {
        public const int TmemSectionSize = 64;
        public const int TmemSections = 5;
        public const int ErrorRecordSize = 33;

        private readonly object fapiLock = new object();
        private readonly Dictionary<int, ushort> values = new Dictionary<int, ushort>();
        private readonly Dictionary<byte, byte[]> blocks = new Dictionary<byte, byte[]>();
        private readonly byte[] tmem = new byte[TmemSections * TmemSectionSize];

        /// <summary>The program values a factory reset restores, by (command, selector).</summary>
        public readonly Dictionary<Tuple<byte, byte>, ushort> FactoryValues = new Dictionary<Tuple<byte, byte>, ushort>();

        public byte Battery = 80;
        public byte HandSide = 1;
        public bool HandMounted = true;
        public ushort CalibrationMicroVoltPerCount = 4887;
        public ushort CalibrationOffset = 0;
        public int Emg1;
        public int Emg2;
        public short Speed;
        public int WristRotation;
        public byte WristRotationInfo;

        /// <summary>The error records the device keeps ('e' index; a missing one reads as zeros).</summary>
        public readonly List<byte[]> ErrorRecords = new List<byte[]>();

        /// <summary>The FAPI commands that came, in order.</summary>
        public readonly List<byte[]> FapiCommands = new List<byte[]>();

        public ushort GetValue(byte command, byte selector)
        {
            lock (fapiLock)
            {
                ushort value;
                return values.TryGetValue((command << 8) | selector, out value) ? value : (ushort)0;
            }
        }

        public void SetValue(byte command, byte selector, ushort value)
        {
            lock (fapiLock) values[(command << 8) | selector] = value;
        }

        public byte[] GetBlock(byte command)
        {
            lock (fapiLock)
            {
                byte[] block;
                return blocks.TryGetValue(command, out block) ? (byte[])block.Clone() : new byte[0];
            }
        }

        public void SetBlock(byte command, byte[] block)
        {
            lock (fapiLock) blocks[command] = (byte[])block.Clone();
        }

        public byte[] Tmem
        {
            get { lock (fapiLock) return (byte[])tmem.Clone(); }
        }

        private byte[] AnswerFapi(byte[] cmd)
        {
            lock (fapiLock)
            {
                FapiCommands.Add(cmd);
                switch ((char)cmd[0])
                {
                    case 'g':
                        if (cmd.Length == 3)
                        {
                            ushort value = GetValue(cmd[1], cmd[2]);
                            return new byte[] { cmd[0], cmd[1], cmd[2], (byte)value, (byte)(value >> 8) };
                        }
                        break;
                    case 's':
                        if (cmd.Length == 5)
                        {
                            SetValue(cmd[1], cmd[2], (ushort)(cmd[3] | (cmd[4] << 8)));
                            return new byte[] { cmd[0], cmd[1], cmd[2], 0 };
                        }
                        break;
                    case 'm':
                        if (cmd.Length == 2)
                        {
                            byte[] block = GetBlock(cmd[1]);
                            byte[] answer = new byte[block.Length + 2];
                            answer[0] = cmd[0];
                            answer[1] = cmd[1];
                            Array.Copy(block, 0, answer, 2, block.Length);
                            return answer;
                        }
                        break;
                    case 'M':
                        if (cmd.Length >= 2)
                        {
                            byte[] block = new byte[cmd.Length - 2];
                            Array.Copy(cmd, 2, block, 0, block.Length);
                            SetBlock(cmd[1], block);
                            return new byte[] { cmd[0], cmd[1], 0 };
                        }
                        break;
                    case 't':
                        if (cmd.Length == 2 && cmd[1] < TmemSections)
                        {
                            byte[] answer = new byte[TmemSectionSize + 2];
                            answer[0] = cmd[0];
                            answer[1] = cmd[1];
                            Array.Copy(tmem, cmd[1] * TmemSectionSize, answer, 2, TmemSectionSize);
                            return answer;
                        }
                        break;
                    case 'T':
                        if (cmd.Length == TmemSectionSize + 2 && cmd[1] < TmemSections)
                        {
                            Array.Copy(cmd, 2, tmem, cmd[1] * TmemSectionSize, TmemSectionSize);
                            return new byte[] { cmd[0], cmd[1], 0 };
                        }
                        break;
                    case 'e':
                        if (cmd.Length == 2)
                        {
                            byte[] answer = new byte[ErrorRecordSize + 2];
                            answer[0] = cmd[0];
                            answer[1] = cmd[1];
                            if (cmd[1] < ErrorRecords.Count)
                                Array.Copy(ErrorRecords[cmd[1]], 0, answer, 2, Math.Min(ErrorRecordSize, ErrorRecords[cmd[1]].Length));
                            return answer;
                        }
                        break;
                    case 'a':
                        return new byte[] { cmd[0], Battery };
                    case 'h':
                        return new byte[] { cmd[0], HandSide, (byte)(HandMounted ? 1 : 0) };
                    case 'c':
                        return new byte[] { cmd[0], (byte)CalibrationMicroVoltPerCount, (byte)(CalibrationMicroVoltPerCount >> 8), (byte)CalibrationOffset, (byte)(CalibrationOffset >> 8) };
                    case 'f':
                        values.Clear();
                        blocks.Clear();
                        foreach (KeyValuePair<Tuple<byte, byte>, ushort> value in FactoryValues)
                            values[(value.Key.Item1 << 8) | value.Key.Item2] = value.Value;
                        return new byte[] { cmd[0], 0 };
                    case 'd':
                        return new byte[] { cmd[0], 0, (byte)Emg1, (byte)(Emg1 >> 8), (byte)Emg2, (byte)(Emg2 >> 8), Battery,
                            (byte)Speed, (byte)(Speed >> 8), (byte)WristRotation, (byte)(WristRotation >> 8), WristRotationInfo };
                }
                return null;
            }
        }
    }
}
