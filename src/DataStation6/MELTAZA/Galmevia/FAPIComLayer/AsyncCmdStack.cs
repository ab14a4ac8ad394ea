using System;
using System.Collections.Generic;
using System.Threading;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.FAPIComLayer
{
    /// <summary>The command stacks the FAPI editors run; the numbers tell them apart in the stack events.</summary>
    public enum eKindOfCmdStack
    {
        eStackNone = 0,
        eStackSingleCmd,
        eStackBaseDataRead,
        eStackReadAll,
        eStackProgramWrite,
        eStackTMEMread,
        eStackTMEMwrite,
        eStackCalibrationADC,
        eStackCalibrationZero,
        eStackChargeDevice,
        eStackDatalog,
        DEVICEINFO_GET,
        FACTORY_RESET,
        PREPARE_REGISTERS_BEFORE_DUMP,
        WRITE_SWITCH_MATRIX
    }

    public class OnStackProceedingEventArgs : EventArgs
    {
        public int _nKindOfCmdStack;
        /// <summary>The share of the stack's commands done so far, 0..100.</summary>
        public int _nCostsDonePerc;

        public OnStackProceedingEventArgs(int nKindOfCmdStack, int nCostsDonePerc)
        {
            _nKindOfCmdStack = nKindOfCmdStack;
            _nCostsDonePerc = nCostsDonePerc;
        }
    }

    public class OnStackFinishedEventArgs : EventArgs
    {
        public int m_nKindOfCmdStack;
        public int m_nCmdCount;
        public int m_nCmdsSucceeded;
        public int m_nStackTag;

        public OnStackFinishedEventArgs(int nKindOfCmdStack, int nCmdCount, int nCmdsSucceeded, int nStackTag)
        {
            m_nKindOfCmdStack = nKindOfCmdStack;
            m_nCmdCount = nCmdCount;
            m_nCmdsSucceeded = nCmdsSucceeded;
            m_nStackTag = nStackTag;
        }
    }

    public delegate void OnStackProceedingEventHandler(object sender, OnStackProceedingEventArgs oEventArgs);
    public delegate bool OnStackFinishedEventHandler(object sender, OnStackFinishedEventArgs oEventArgs);
    public delegate void OnNextStackEventHandler(object sender, int nPreviousCmdStack);
    public delegate void OnDumpRestartEventHandler(object sender);

    /// <summary>
    /// Runs a stack of device commands one after another on a worker thread. Each command's answer
    /// goes to its handler; progress, the end of the stack (with how many commands succeeded) and a
    /// follow-up stack are told by events, on the thread that created the stack when it has a
    /// message loop. A command whose answer fails ends the stack; a stack that succeeded may name
    /// the next step of its chain (OnNextStack).
    /// </summary>
    public class AsyncCmdStack : IDisposable
    {
        public const uint CMD_TIMEOUT_MS = 1500;
        public const int ERR_NONE = 0;
        public const int ERR_TIMEOUT = 1;
        public const int ERR_REFUSED = 2;
        public const int ERR_NO_VALUE = 3;

        /// <summary>One command of a stack: its bytes are made when it is sent (so they can take
        /// values that earlier answers brought), its handler gets the error code and the answer.</summary>
        protected class StackCmd
        {
            public FeedbExpected Feedb = new FeedbExpected();
            public Func<byte[]> MakeCmd;
            public Func<int, byte[], bool> OnAnswer;
        }

        private readonly object _oLock = new object();
        private readonly SynchronizationContext _oContext;
        private List<StackCmd> _lstCmds = new List<StackCmd>();
        private Thread _oWorker;
        private volatile bool _bCancel;
        private volatile bool _bProcessing;
        private eKindOfCmdStack _eStackKind = eKindOfCmdStack.eStackNone;
        private int _nStackTag;
        private int _nNextStack = -1;

        public event OnStackProceedingEventHandler OnStackProceeding;
        public event OnStackFinishedEventHandler OnStackFinished;
        public event OnNextStackEventHandler OnNextStack;
        public event OnDumpRestartEventHandler OnDumpRestart;

        public AsyncCmdStack()
        {
            _oContext = SynchronizationContext.Current;
        }

        /// <summary>A stack of commands runs; a single command (eStackSingleCmd) does not count, as the
        /// legacy layer sent those outside its stacks.</summary>
        public bool StackProcessing
        {
            get { return _bProcessing && _eStackKind != eKindOfCmdStack.eStackSingleCmd; }
        }

        /// <summary>A stack or a single command is being sent.</summary>
        protected bool Busy
        {
            get { return _bProcessing; }
        }

        public eKindOfCmdStack StackKind
        {
            get { return _eStackKind; }
        }

        /// <summary>The caller's mark of the stack running (or last run).</summary>
        public int StackTag
        {
            get { return _nStackTag; }
            set { _nStackTag = value; }
        }

        /// <summary>Set when a stack stopped the dump; the dump is to be restarted once the stack succeeded (OnDumpRestart).</summary>
        public bool DumpRestartOnStackSucceeded { get; set; }

        /// <summary>Drops the commands of a stack not yet started.</summary>
        public void StackInitialize()
        {
            lock (_oLock)
            {
                if (!_bProcessing) _lstCmds = new List<StackCmd>();
            }
        }

        /// <summary>Stops the running stack after the command being sent.</summary>
        public void CancelCmd()
        {
            _bCancel = true;
        }

        protected void StackAdd(string strName, int nCmdId, Func<byte[]> fnMakeCmd, Func<int, byte[], bool> fnOnAnswer)
        {
            StackCmd oCmd = new StackCmd();
            oCmd.Feedb.m_strCommandName = strName;
            oCmd.Feedb.m_nCommandIdentification = nCmdId;
            oCmd.MakeCmd = fnMakeCmd;
            oCmd.OnAnswer = fnOnAnswer;
            lock (_oLock) _lstCmds.Add(oCmd);
        }

        /// <summary>
        /// Starts the commands added since the last start as one stack; false while another runs.
        /// nNextStack (>= 0) is the step of a chain that follows when the stack succeeded: it is
        /// handed to OnNextStack, whose owner starts that step.
        /// </summary>
        protected bool StackRun(eKindOfCmdStack eKind, int nNextStack)
        {
            List<StackCmd> lstCmds;
            lock (_oLock)
            {
                if (_bProcessing) return false;
                lstCmds = _lstCmds;
                _lstCmds = new List<StackCmd>();
                _bProcessing = true;
                _bCancel = false;
                _eStackKind = eKind;
                _nNextStack = nNextStack;
            }
            StackStarting();
            _oWorker = new Thread(() => Process(eKind, lstCmds));
            _oWorker.IsBackground = true;
            _oWorker.Start();
            return true;
        }

        /// <summary>Called before a stack's first command is sent.</summary>
        protected virtual void StackStarting()
        {
        }

        /// <summary>Called when a stack ended, before its events.</summary>
        protected virtual void StackFinished(eKindOfCmdStack eKind, bool bSucceeded)
        {
        }

        /// <summary>Sends one command and returns the device's answer, or null when none came.</summary>
        protected virtual byte[] CmdTransmit(byte[] byaCmd)
        {
            return null;
        }

        /// <summary>The error code of an answer: none, timeout or refused (the device answers 0xFF after the command byte).</summary>
        protected virtual int AnswerError(byte[] byaCmd, byte[] byaAnswer)
        {
            if (byaAnswer == null) return ERR_TIMEOUT;
            if (byaAnswer.Length == 2 && byaAnswer[1] == 0xFF) return ERR_REFUSED;
            return ERR_NONE;
        }

        /// <summary>Asked when a command failed; true sends it again.</summary>
        protected virtual bool CmdFailedRetry(FeedbExpected oFeedb)
        {
            return false;
        }

        /// <summary>Told each command's exchange after it ended well.</summary>
        protected virtual void CmdSucceeded(FeedbExpected oFeedb)
        {
        }

        private void Process(eKindOfCmdStack eKind, List<StackCmd> lstCmds)
        {
            int nSucceeded = 0;
            for (int i = 0; i < lstCmds.Count && !_bCancel; i++)
            {
                StackCmd oCmd = lstCmds[i];
                bool bOk = false;
                try
                {
                    byte[] byaCmd = oCmd.MakeCmd();
                    while (true)
                    {
                        int nErr = ERR_NO_VALUE;
                        byte[] byaAnswer = null;
                        if (byaCmd != null)
                        {
                            oCmd.Feedb.m_byaCommand = byaCmd;
                            byaAnswer = CmdTransmit(byaCmd);
                            nErr = AnswerError(byaCmd, byaAnswer);
                        }
                        oCmd.Feedb.m_byaFeedback = byaAnswer;
                        if (nErr == ERR_NONE)
                        {
                            bool bHandled = true;
                            Invoke(() => bHandled = oCmd.OnAnswer == null || oCmd.OnAnswer(nErr, byaAnswer));
                            bOk = bHandled;
                            if (bOk) CmdSucceeded(oCmd.Feedb);
                            break;
                        }
                        if (byaCmd == null || _bCancel) break;
                        bool bRetry = false;
                        Invoke(() => bRetry = CmdFailedRetry(oCmd.Feedb));
                        if (!bRetry) break;
                    }
                }
                catch (Exception)
                {
                    bOk = false;
                }
                if (!bOk) break;
                nSucceeded++;
                int nPerc = (nSucceeded * 100) / lstCmds.Count;
                Invoke(() => { if (OnStackProceeding != null) OnStackProceeding(this, new OnStackProceedingEventArgs((int)eKind, nPerc)); });
            }
            bool bSucceeded = nSucceeded == lstCmds.Count;
            int nNext = _nNextStack;
            _oWorker = null;
            StackFinished(eKind, bSucceeded);
            _bProcessing = false;
            Invoke(() =>
            {
                if (OnStackFinished != null) OnStackFinished(this, new OnStackFinishedEventArgs((int)eKind, lstCmds.Count, nSucceeded, _nStackTag));
                if (bSucceeded && nNext >= 0 && OnNextStack != null) OnNextStack(this, nNext);
                if (bSucceeded && DumpRestartOnStackSucceeded && !_bProcessing)
                {
                    DumpRestartOnStackSucceeded = false;
                    if (OnDumpRestart != null) OnDumpRestart(this);
                }
            });
        }

        /// <summary>Runs a callback on the creating thread (waiting for it) when that thread has a message loop.</summary>
        protected void Invoke(Action fn)
        {
            if (_oContext != null && _oContext.GetType() != typeof(SynchronizationContext)) _oContext.Send(_ => fn(), null);
            else fn();
        }

        /// <summary>Hands a callback to the creating thread without waiting for it (when that thread has a message loop).</summary>
        protected void Post(Action fn)
        {
            if (_oContext != null && _oContext.GetType() != typeof(SynchronizationContext)) _oContext.Post(_ => fn(), null);
            else fn();
        }

        public virtual void Dispose()
        {
            CancelCmd();
        }
    }
}
