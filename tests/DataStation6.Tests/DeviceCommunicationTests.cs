/*
 * Runs the device communication classes against serial ports, devices and a Bluetooth adapter that
 * live in the same process. Channels, commands and timeouts run on Windows Forms timers, so the
 * tests wait by pumping messages with PumpUntil. Receive feeds byte chunks through one channel
 * with one protocol and collects the frames and checksum errors it reports. BasicFrame builds
 * basic-protocol frames whose length or CRC can be broken on purpose. The remaining tests go
 * through OBComModul: a serial port search, reopening a Bluetooth port that failed to open, and
 * the dongle driver's inquiry, device choice, commands, disconnect and lost-link states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.PETS.VelnoRo;
using Xunit;

namespace DataStation6.Tests
{
    public class DeviceCommunicationTests
    {
        // Forms timers tick only on a thread with a message queue (under Mono a timer started
        // before the thread's first pump never ticks): give the test thread its queue first.
        public DeviceCommunicationTests()
        {
            Application.DoEvents();
        }

        // Channels, adapter commands and device timeouts run on Forms timers: pump messages.
        internal static bool PumpUntil(Func<bool> done, int timeoutMs)
        {
            // Returns false on timeout instead of throwing. Callers that only want pending timers
            // to run pass a condition that never holds and ignore the result.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                // The condition is checked before each pump, and the short sleep keeps the loop
                // from spinning at full speed.
                Thread.Sleep(5);
            }
            return true;
        }

        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

        class PortRecorder : MELTAZA.Port.Monitor.IPortMonitor
        {
            public List<byte> Received = new List<byte>();
            /// <summary>
            /// Only the first uiSize bytes of the buffer count. The lock serialises concurrent
            /// calls that add to the same list.
            /// </summary>
            public void ProcessData(byte[] bytes, uint uiSize) { lock (Received) Received.AddRange(bytes.Take((int)uiSize)); }
            public void SendBytes(byte[] bytes, uint uiSize, object info) { }
        }

        static List<string> Receive(Protocol protocol, int frames, params byte[][] chunks)
        {
            // The port has no peer: bytes reach it only through Deliver.
            StandInPort port = new StandInPort("Serial Port (COM1)", null);
            Channel channel = new Channel();
            channel.Source = port;
            channel.BufferSize = 5000;
            channel.Protocols.Add(protocol);
            List<string> got = new List<string>();
            channel.OnProtocolReceived += (ch, ev) =>
            {
                // Checksum errors are tested first, and any other event type is ignored.
                if (ev is CsErrorProtocolEvent)
                    got.Add("checksum error");
                else if (ev is StandardProtocolEvent)
                    got.Add(Encoding.ASCII.GetString(ev.Data.ToArray()));
            };
            channel.Start();
            try
            {
                foreach (byte[] chunk in chunks)
                    port.Deliver(chunk);
                PumpUntil(() => got.Count >= frames, 5000);
                // After the expected count arrives, messages run 100 ms longer so that an extra,
                // unexpected frame would appear in the result.
                PumpUntil(() => false, 100);
            }
            finally
            {
                // Stops the channel, waits for it, and only then cleans up, so no timer works on a
                // channel being torn down.
                channel.Stop();
                channel.WaitTillStopped();
                channel.CleanUp();
            }
            return got;
        }

        [Fact]
        public void ChannelCutsStreamIntoFramesAndChecksThem()
        {
            PortRecorder recorder = new PortRecorder();
            // The monitor is a static setting, so it is cleared again after Receive.
            MELTAZA.Port.Monitor.CPortMonitor.PortMonitor = recorder;
            byte[] bad = StandInDevice.Frame(Ascii("XYZ"));
            // Overwrites the frame's last byte so that its check fails.
            bad[bad.Length - 1] = 200;
            byte[] good2 = StandInDevice.Frame(Ascii("CDE"));
            // noise, a frame, a frame with a wrong checksum, a frame split over two chunks
            byte[] first = new byte[] { 0, 1, (byte)'n' }.Concat(StandInDevice.Frame(Ascii("AB"))).Concat(bad).Concat(good2.Take(2)).ToArray();
            List<string> got = Receive(new StandardProtocol(), 3, first, good2.Skip(2).ToArray());
            MELTAZA.Port.Monitor.CPortMonitor.PortMonitor = null;

            Assert.Equal(new[] { "AB", "checksum error", "CDE" }, got);
            // The monitor sees every byte in order, including the noise and the broken frame.
            Assert.Equal(first.Concat(good2.Skip(2)), recorder.Received);
        }

        // basic protocol: length, its complement, payload, CRC-16 sent most significant byte first
        static byte[] BasicFrame(string payload, bool lengthOk, bool crcOk)
        {
            CRC16DataValidatorProtocolItem crc = new CRC16DataValidatorProtocolItem();
            crc.Flip = true;
            foreach (byte b in Ascii(payload))
                crc.Listen(b);
            crc.Post();
            // The length counts the two CRC bytes. For "hello", len is 7, sent as 07 00, and its
            // complement ~7 = -8 is sent as F8 FF.
            int len = payload.Length + 2;
            // With lengthOk false, the length itself replaces its complement, so the header check
            // fails.
            int xor = lengthOk ? ~len : len;
            byte[] frame = new byte[] { (byte)len, (byte)(len >> 8), (byte)xor, (byte)(xor >> 8) }
                .Concat(Ascii(payload)).Concat(crc.Bytes.Take(2)).ToArray();
            if (!crcOk)
                frame[frame.Length - 1] ^= 0x55;
            return frame;
        }

        [Fact]
        public void BasicProtocolChecksLengthAndCrc()
        {
            List<string> got = Receive(new BasicProtocol(), 3,
                BasicFrame("hello", true, true), BasicFrame("wrong", true, false), BasicFrame("skip", false, true), BasicFrame("world", true, true));
            // The frame with a bad length is skipped without any report. Only the bad CRC gives a
            // checksum error.
            Assert.Equal(new[] { "hello", "checksum error", "world" }, got);

            // a length whose low byte is 0 (256) starts a frame too
            string long254 = new string('x', 254);
            Assert.Equal(new[] { long254, "world" }, Receive(new BasicProtocol(), 2, BasicFrame(long254, true, true), BasicFrame("world", true, true)));
        }

        [Fact]
        public void SearchOverSerialPortsTakesThePortTheDeviceAnswersOn()
        {
            StandInPort empty = new StandInPort("Serial Port (COM1)", null);
            StandInPort cabled = new StandInPort("USB Serial Port (COM4)", new StandInDevice("", "", "v001-1 cable"));
            OBComModul com = new OBComModul();
            com.DataSources = new IVirtualDataSource[] { empty, cabled };
            try
            {
                // Connect returns at once, and the search goes on under the pumped timers.
                Assert.Equal(OBComModul.ErrorCode.NO_ERROR, com.Connect());
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.Connected, 10000));
                // The short name is the COM part of the port's full name.
                Assert.Equal("COM4", com.Driver.ConnectedPortShortName);
                Assert.Same(cabled, com.Driver.Channel.Source);
                // the search is over: the channel on the other port is stopped
                Assert.False(com.Driver.ChannelContainer.Channels.Cast<Channel>().Single(c => c.Source == empty).Started);
                // A synchronous send waits up to 2000 ms for the device's answer to 'X'.
                Assert.Equal(new byte[] { (byte)'X', 0xFF }, com.SendCmdSync(new byte[] { (byte)'X' }, 2000));
            }
            finally
            {
                com.Dispose();
            }

            // a remembered port that is gone: the search finds the device and remembers only its port
            OBComModul again = new OBComModul();
            again.DataSources = new IVirtualDataSource[] { new StandInPort("USB Serial Port (COM4)", new StandInDevice("", "", "v001-1 cable")) };
            // A remembered port name that no data source offers.
            again.Driver.ChannelContainer.ListAcceptedNames.Add("USB Serial Port (COM9)");
            try
            {
                Assert.Equal(OBComModul.ErrorCode.NO_ERROR, again.Connect());
                Assert.True(PumpUntil(() => again.ConnectionState == ConnectionState.Connected, 10000));
                // The entry for the missing port is replaced by the port the device answered on.
                Assert.Equal(new[] { "USB Serial Port (COM4)" }, again.Driver.ChannelContainer.ListAcceptedNames.Cast<string>());
            }
            finally
            {
                again.Dispose();
            }

            // with no port to search, nothing starts
            OBComModul none = new OBComModul();
            none.DataSources = new IVirtualDataSource[0];
            // With no data source, Connect fails at once, with no pumping needed.
            Assert.Equal(OBComModul.ErrorCode.ERR_FOUND_THE_DEVICE, none.Connect());
        }

        class PortInUse : StandInPeer
        {
            public bool Tried;
            /// <summary>
            /// Records the attempt, then fails the open as a busy port would.
            /// </summary>
            public override void OnOpen() { Tried = true; throw new System.IO.IOException("The port is in use."); }
            public override void Receive(byte[] data) { }
        }

        [Fact]
        public void BluetoothPortThatFailedToOpenIsClosedAndOpenedAgain()
        {
            // a Bluetooth COM port, manual connection method: the port fails to open
            PortInUse busy = new PortInUse();
            OBComModul com = new OBComModul();
            com.PortSettings.ConnectionType = MELTAZA.Galmevia.MelriRex.Common.ConnectionType.Bluetooth;
            com.DataSources = new IVirtualDataSource[] { new StandInPort("Bluetooth Link (COM7)", busy) };
            try
            {
                Assert.Equal(OBComModul.ErrorCode.NO_ERROR, com.Connect());
                Assert.True(PumpUntil(() => busy.Tried, 5000));
                // Lets the failed open run its course before the disconnect.
                PumpUntil(() => false, 200);

                // disconnecting closes the connection, and the next connect opens the port
                com.Disconnect();
                // Right after Disconnect the state is still Disconnecting, not Disconnected.
                Assert.Equal(ConnectionState.Disconnecting, com.ConnectionState);
                // New data sources are set before the next Connect, and that Connect opens the
                // port again.
                com.DataSources = new IVirtualDataSource[] { new StandInPort("Bluetooth Link (COM7)", new StandInDevice("", "", "v001-1 hand")) };
                Assert.Equal(OBComModul.ErrorCode.NO_ERROR, com.Connect());
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.Connected, 10000));
            }
            finally
            {
                com.Dispose();
            }
        }

        static OBComModul ConnectViaDongle(StandInDongle dongle, List<ConnectionState> states)
        {
            // A device on a plain serial port that must not be chosen when connecting through the
            // dongle.
            StandInPort other = new StandInPort("Serial Port (COM1)", new StandInDevice("none", "00:00:00:00:00:01", "v001-1 other"));
            // The adapter is recognised by the dongle name in front of the port name.
            StandInPort adapter = new StandInPort(OBBluetoothDriver.OB_BLUETOOTH_DONGLE_NAME + " (COM5)", dongle);
            OBComModul com = new OBComModul();
            com.DataSources = new IVirtualDataSource[] { other, adapter };
            com.ConnectViaDongle = true;
            // Subscribed before Connect, so the states list holds every state from the start.
            com.ConnectionStateChanged += (s, e) => states.Add(e.NewState);
            Assert.Equal(OBComModul.ErrorCode.NO_ERROR, com.Connect());
            return com;
        }

        [Fact]
        public void DongleDriverSearchesConnectsAndGetsAnswers()
        {
            StandInDongle dongle = new StandInDongle();
            StandInDevice hand = new StandInDevice("Hand_SN0001", "00:07:80:4C:90:8F", "v001-1 hand");
            StandInDevice elbow = new StandInDevice("Elbow_SN0002", "00:07:80:4C:90:90", "v001-1 elbow");
            dongle.DevicesInRange.Add(hand);
            dongle.DevicesInRange.Add(elbow);
            List<ConnectionState> states = new List<ConnectionState>();
            OBComModul com = ConnectViaDongle(dongle, states);
            try
            {
                // two devices answer the inquiry: the driver asks for a choice
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.BT_SelectDevice, 10000), string.Join(",", states));
                // The adapter's control configuration as the driver set it during connection.
                Assert.Equal("0000 1020", dongle.ControlConfig);
                List<BluetoothDevice> found = com.Driver.AvailableBluetoothDevices;
                // The names carry a trailing space, and the list order differs from the order the
                // devices were added, so found[1] is the hand.
                Assert.Equal(new[] { "Elbow_SN0002 ", "Hand_SN0001 " }, found.Select(d => d.Name));

                Assert.True(com.Driver.CallBluetoothDevice(found[1]));
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.Connected, 10000), string.Join(",", states));
                Assert.Same(hand, dongle.Linked);
                Assert.Equal("v001-1 hand", com.Driver.ProductVersion);
                // The address is kept in lower case.
                Assert.Equal("00:07:80:4c:90:8f", com.PortSettings.BluetoothAddress);

                List<byte[]> answers = new List<byte[]>();
                com.ProtocolReceived += (s, e) => answers.Add(e.Data);
                com.SendCmd(new byte[] { (byte)'W', 7, 42 });
                com.SendCmd(new byte[] { (byte)'R', 7 });
                // Answers come in send order: the write of 42 to 7 is acknowledged, then the read
                // of 7 returns 42.
                Assert.True(PumpUntil(() => answers.Count >= 2, 5000));
                Assert.Equal(new byte[] { (byte)'W', 0 }, answers[0]);
                Assert.Equal(new byte[] { (byte)'R', 7, 42 }, answers[1]);

                // the same through the waiting send
                Assert.Equal(new byte[] { (byte)'R', 7, 42 }, com.SendCmdSync(new byte[] { (byte)'R', 7 }, 2000));

                // disconnecting switches the adapter to command mode and closes the radio link
                com.Disconnect();
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.Disconnected, 10000), string.Join(",", states));
                // The disconnect removes the adapter's link to the device.
                Assert.Null(dongle.Linked);
            }
            finally
            {
                com.Dispose();
            }
        }

        [Fact]
        public void LostDeviceIsReported()
        {
            StandInDongle dongle = new StandInDongle();
            StandInDevice hand = new StandInDevice("Hand_SN0001", "00:07:80:4C:90:8F", "v001-1 hand");
            dongle.DevicesInRange.Add(hand);
            List<ConnectionState> states = new List<ConnectionState>();
            OBComModul com = ConnectViaDongle(dongle, states);
            // Set after Connect has started but before the link is up, and it bounds how long a
            // silent device is tolerated.
            com.DeviceSettings.Timings.Bluetooth.ConnectionTimeout = 1000;
            try
            {
                // a single device is called without asking
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.Connected, 10000), string.Join(",", states));
                // With one device in range, no selection state is passed through.
                Assert.DoesNotContain(ConnectionState.BT_SelectDevice, states);

                // the radio link breaks: reported, and the device is called again
                states.Clear();
                // The states were cleared first, so only the states after the drop are checked.
                dongle.DropLink();
                Assert.True(PumpUntil(() => states.Contains(ConnectionState.Connected), 10000), string.Join(",", states));
                // The dropped link is reported first, then the device is called again.
                Assert.Equal(new[] { ConnectionState.BT_BluetoothDown, ConnectionState.BT_CallingDevice }, states.Take(2).ToArray());

                // the device stops answering
                hand.Silent = true;
                Assert.True(PumpUntil(() => com.ConnectionState == ConnectionState.DeviceLost, 5000), string.Join(",", states));
                // The last state reported is DeviceLost.
                Assert.Equal(ConnectionState.DeviceLost, states.Last());
            }
            finally
            {
                com.Dispose();
            }
        }
    }
}
