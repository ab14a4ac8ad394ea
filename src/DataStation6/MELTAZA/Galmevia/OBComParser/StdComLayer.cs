using System;
using System.Collections.Generic;
using System.Threading;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.OBComParser
{
    /// <summary>
    /// The connection under the FAPI commands: an OBComModul (073) over a serial port or the
    /// Bluetooth adapter, the last device tried first, the signal dump and the connection states
    /// handed to the editor.
    /// </summary>
    public class StdComLayer : AsyncCmdStack
    {
        public const char CMD_DUMP = 'd';
        public const int DUMP_INTERVAL_MS = 40;
        public const int DUMP_RECORD_CAPACITY = 1500;

        protected readonly OBComModul _oCom;
        protected readonly ICustomComLayer _ICustom;
        protected readonly ICommonCustomComLayer _ICommon;
        protected readonly OBLog _oLog;
        // Editors may also offer these two without an interface (phsEdBASE): bound by name.
        private readonly Action<ConnectionState> _fnConnectionStateChanged;
        private readonly Func<RalleRex.FeedbExpected, bool> _fnCmdFailedAsk4RetryAbort;
        private Timer _oDumpTimer;
        private volatile bool _bDumping;
        private int _nDumpBusy;
        private IntPtr _hWnd = IntPtr.Zero;
        private uint _nWndMessage;
        private byte[] _byaLastDump;
        private readonly OBArchiveData.DumpRecorder _oRecorder = new OBArchiveData.DumpRecorder(DUMP_RECORD_CAPACITY);

        public StdComLayer(ICustomComLayer ICustom, OBLog oLog, ICommonCustomComLayer ICommon, string strLastBTDeviceName, string strLastBTDeviceAddress)
        {
            _ICustom = ICustom;
            _ICommon = ICommon;
            _oLog = oLog ?? OBGlobalObjects.GlobalObjects.SharedLog;
            _oCom = new OBComModul();
            if (!string.IsNullOrEmpty(strLastBTDeviceName)) _oCom.PortSettings.BluetoothName = strLastBTDeviceName;
            if (!string.IsNullOrEmpty(strLastBTDeviceAddress)) _oCom.PortSettings.BluetoothAddress = strLastBTDeviceAddress;
            _oCom.ConnectionStateChanged += _oCom_ConnectionStateChanged;
            _oCom.Driver.DongleProtocolReceived += Driver_DongleProtocolReceived;
            _fnConnectionStateChanged = Bind<Action<ConnectionState>>(ICustom, "ConnectionStateChanged");
            _fnCmdFailedAsk4RetryAbort = Bind<Func<RalleRex.FeedbExpected, bool>>(ICustom, "CmdFailedAsk4RetryAbort");
        }

        private static T Bind<T>(object oTarget, string strMethod) where T : class
        {
            if (oTarget == null) return null;
            return Delegate.CreateDelegate(typeof(T), oTarget, strMethod, false, false) as T;
        }

        /// <summary>The ports to look for the device on; null takes the computer's serial ports.</summary>
        public IVirtualDataSource[] DataSources
        {
            get { return _oCom.DataSources; }
            set { _oCom.DataSources = value; }
        }

        /// <summary>Connect through the Bluetooth adapter rather than a cable.</summary>
        public bool ConnectViaDongle
        {
            get { return _oCom.ConnectViaDongle; }
            set { _oCom.ConnectViaDongle = value; }
        }

        public OBComModul ComModul
        {
            get { return _oCom; }
        }

        public ConnectionState ConnectionState
        {
            get { return _oCom.ConnectionState; }
        }

        public bool ConnState_Connected
        {
            get { return _oCom.ConnectionState == ConnectionState.Connected; }
        }

        public bool ConnState_Disconnected
        {
            get { return _oCom.ConnectionState == ConnectionState.Disconnected; }
        }

        public bool ConnState_BluetoothUP
        {
            get { return _oCom.ConnectionState == ConnectionState.BT_BluetoothUp || (ConnectViaDongle && ConnState_Connected); }
        }

        public OBComModul.ErrorCode Connect()
        {
            return _oCom.Connect();
        }

        public void Disconnect()
        {
            DumpStop(0);
            _oCom.Disconnect();
        }

        public string PortName
        {
            get { return _oCom.Driver.ConnectedPortShortName; }
        }

        public string CommPort
        {
            get { return PortName; }
        }

        public string BluetoothName
        {
            get { return _oCom.PortSettings.BluetoothName ?? ""; }
        }

        public string MelriRex_BTname
        {
            get { return _oCom.PortSettings.BluetoothName ?? ""; }
            set { _oCom.PortSettings.BluetoothName = value; }
        }

        public string MelriRex_BTaddress
        {
            get { return _oCom.PortSettings.BluetoothAddress ?? ""; }
            set { _oCom.PortSettings.BluetoothAddress = value ?? ""; }
        }

        public bool MelriRex_TryLastDeviceFirst
        {
            get { return _oCom.Driver.TryLastDeviceFirst; }
            set { _oCom.Driver.TryLastDeviceFirst = value; }
        }

        /// <summary>The devices the adapter found, while the driver waits for a choice.</summary>
        public List<BluetoothDevice> AvaliableBTdevices
        {
            get { return new List<BluetoothDevice>(_oCom.Driver.AvailableBluetoothDevices); }
        }

        /// <summary>Calls the chosen device; it becomes the last device once connected.</summary>
        public bool MelriRex_CallBluetoothDevice(BluetoothDevice oDevice)
        {
            MelriRex_BTname = oDevice.Name;
            MelriRex_BTaddress = oDevice.Address;
            return _oCom.Driver.CallBluetoothDevice(oDevice);
        }

        /// <summary>The window the legacy library posted its notifications to; kept for the editors that ask.</summary>
        public void SetWindowMessage(IntPtr hWnd, uint nMessage)
        {
            _hWnd = hWnd;
            _nWndMessage = nMessage;
        }

        private void _oCom_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (_oLog != null) _oLog.LogCmd("ConnectionState: " + e.NewState);
            if (e.NewState == ConnectionState.Connected && ConnectViaDongle && _ICommon != null)
                Invoke(() => _ICommon.LastBluetoothDeviceSave(MelriRex_BTname, MelriRex_BTaddress));
            if (e.NewState == ConnectionState.Disconnected || e.NewState == ConnectionState.DeviceLost) StopDumpTimer();
            if (_fnConnectionStateChanged != null) Invoke(() => _fnConnectionStateChanged(e.NewState));
        }

        private void Driver_DongleProtocolReceived(object sender, ProtocolReceivedEventArgs e)
        {
            if (_ICustom != null && e.Data != null) Post(() => _ICustom.DongleProtocolReceived(System.Text.Encoding.ASCII.GetString(e.Data)));
        }

        protected override byte[] CmdTransmit(byte[] byaCmd)
        {
            if (!ConnState_Connected) return null;
            if (_oLog != null) _oLog.LogCmd("CMD " + BitConverter.ToString(byaCmd));
            byte[] byaAnswer = _oCom.SendCmdSync(byaCmd, CMD_TIMEOUT_MS);
            if (_oLog != null) _oLog.LogCmd("ANS " + (byaAnswer == null ? "-" : BitConverter.ToString(byaAnswer)));
            return byaAnswer;
        }

        protected override bool CmdFailedRetry(RalleRex.FeedbExpected oFeedb)
        {
            return _fnCmdFailedAsk4RetryAbort != null && _fnCmdFailedAsk4RetryAbort(oFeedb);
        }

        protected override void CmdSucceeded(RalleRex.FeedbExpected oFeedb)
        {
            if (_ICommon != null) Invoke(() => _ICommon.CmdFeedbackReceived(oFeedb));
        }

        #region dump
        public bool Dumping
        {
            get { return _bDumping; }
        }

        /// <summary>The EMG samples of the last dump blocks (one minute at the dump rate).</summary>
        public OBArchiveData.DumpRecorder DumpRecorder
        {
            get { return _oRecorder; }
        }

        /// <summary>The last dump block as the device sent it (without the command byte).</summary>
        protected byte[] LastDumpBlock
        {
            get { return _byaLastDump; }
        }

        /// <summary>Starts reading the signals every DUMP_INTERVAL_MS; each block goes to ValidDumpDataBlockReceived.</summary>
        public void DumpStart(int nStackTag)
        {
            StackTag = nStackTag;
            _bDumping = true;
            if (_oDumpTimer == null) _oDumpTimer = new Timer(DumpTick, null, 0, DUMP_INTERVAL_MS);
        }

        public void DumpStop(int nStackTag)
        {
            DumpStop(nStackTag, (int)CMD_TIMEOUT_MS);
        }

        /// <summary>Stops the dump and waits up to nTimeOutMS for a block being read.</summary>
        public void DumpStop(int nStackTag, int nTimeOutMS)
        {
            if (_bDumping) StackTag = nStackTag;
            StopDumpTimer();
            DateTime dtEnd = DateTime.Now.AddMilliseconds(nTimeOutMS);
            while (Interlocked.CompareExchange(ref _nDumpBusy, 0, 0) != 0 && DateTime.Now < dtEnd) Thread.Sleep(5);
        }

        private void StopDumpTimer()
        {
            _bDumping = false;
            Timer oTimer = _oDumpTimer;
            _oDumpTimer = null;
            if (oTimer != null) oTimer.Dispose();
        }

        /// <summary>A stack stops the dump while it runs; it is restarted when the stack succeeded.</summary>
        protected override void StackStarting()
        {
            if (_bDumping)
            {
                DumpStop(StackTag);
                DumpRestartOnStackSucceeded = true;
            }
        }

        private void DumpTick(object oState)
        {
            if (!_bDumping || Busy || !ConnState_Connected) return;
            if (Interlocked.Exchange(ref _nDumpBusy, 1) != 0) return;
            try
            {
                byte[] byaAnswer = _oCom.SendCmdSync(new byte[] { (byte)CMD_DUMP }, CMD_TIMEOUT_MS);
                if (!_bDumping || byaAnswer == null || byaAnswer.Length < 12) return;
                byte[] byaBlock = new byte[byaAnswer.Length - 1];
                Array.Copy(byaAnswer, 1, byaBlock, 0, byaBlock.Length);
                _byaLastDump = byaBlock;
                if (_oLog != null) _oLog.LogDump("DUMP " + BitConverter.ToString(byaBlock));
                DumpValues oValues = DumpValues.Parse(byaBlock);
                _oRecorder.Add(oValues);
                oValues.Reset();
                // posted, not waited for: a form stopping the dump waits for this tick to end
                if (_ICustom != null) Post(() => _ICustom.ValidDumpDataBlockReceived(oValues));
            }
            finally
            {
                Interlocked.Exchange(ref _nDumpBusy, 0);
            }
        }
        #endregion

        public override void Dispose()
        {
            DisposeEx();
        }

        public void DisposeEx()
        {
            StopDumpTimer();
            base.Dispose();
            _oCom.ConnectionStateChanged -= _oCom_ConnectionStateChanged;
            _oCom.Driver.DongleProtocolReceived -= Driver_DongleProtocolReceived;
            _oCom.Dispose();
        }
    }
}
