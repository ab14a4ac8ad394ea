/*
 * Connects one virtual data source to a set of protocol parsers and hands the results to a Windows
 * Forms timer. source_OnBytesReceived offers incoming bytes, optionally kept in a rolling buffer,
 * to the protocols until one acquires the stream and then completes or aborts. ProtocolReceived,
 * DumpProtocolReceived and the source handlers put events, exceptions and status changes on
 * synchronized queues. QLTick drains those queues on each tick and raises the channel's events.
 * The lifecycle is Start, then Stop, then WaitTillStopped, and finally CleanUp.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.Collections;
using MELTAZA.Galmevia.MelriRex.Common;


namespace MELTAZA.PETS.VelnoRo
{
    public delegate void SpecialDumpProtocolEventHandler(Channel ch,ProtocolEvent ev);

    public class Channel
    {
        /// <summary>
        /// Accepts at most one handler; while one is registered, further subscriptions are ignored.
        /// While it is set, DumpProtocolReceived calls it directly instead of queueing.
        /// </summary>
        public event SpecialDumpProtocolEventHandler SpecialDumpProtocolEvent
        {
            add
            {
                if (eventHandlerCnt == 0)
                {
                    SpecialDumpProtocolDelegate += value;
                    eventHandlerCnt++;
                }
            }
            remove 
            {
                if (eventHandlerCnt > 0)
                {
                    SpecialDumpProtocolDelegate -= value;
                    eventHandlerCnt--;
                }
            }
        }

        private int eventHandlerCnt;
        private SpecialDumpProtocolEventHandler SpecialDumpProtocolDelegate;

        #region ChannelException Class
        // an exception ocoured in the virtual data source
        public class ChannelException
        {
            public System.Exception SourceException;
            public Channel RaisingChannel;
            public IVirtualDataSource Source;
        }
        #endregion

        #region Status Change Class
        public class ChannelStatusChange
        {
            public DataSourceStatus SourceStatus;
            public Channel RaisingChannel;
            public IVirtualDataSource Source;
        }
        #endregion

        /// <summary>
        /// DumpProtocolReceived empties the dump queue once it holds more than this many events, so
        /// at most 501 are kept.
        /// </summary>
        private const int MAX_DUMP_QUEUE_CNT = 500;

        private IVirtualDataSource source;
        private ProtocolCollection protocols = new ProtocolCollection();
        private Protocol currentProtocol;
        /// <summary>
        /// bStoped turns true only in WaitTillStopped; bStopping covers the time between Stop and
        /// that wait.
        /// </summary>
        private bool bStoped;
        private bool bStopping;
        private bool bStarted;
        /// <summary>
        /// This is a Windows Forms timer, so its Tick, and with it every queued event, is handled
        /// on the thread running the message loop.
        /// </summary>
        System.Windows.Forms.Timer queueListener = new System.Windows.Forms.Timer();
        private Queue syncedreceivedProtocols;
        private Queue syncedStatusChange;
        private Queue syncedException;
        private Queue syncedDumpProtocols;
        private bool bAccepted;
        private object _tag;
        private bool bSourceClosed;
        /// <summary>
        /// Rolling byte buffer used when BufferSize is greater than zero; it is cleared whenever no
        /// protocol is in progress after a batch.
        /// </summary>
        ArrayList dataList = new ArrayList();
        
        public int UnusedBytes
        {
            get { return iUnusedBytes; }
        }

        private int iUnusedBytes;

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool Stopped
        {
            get { return bStoped; }
        }

        public bool Started
        {
            get { return bStarted; }
        }

        public bool Accepted
        {
            get { return bAccepted; }
            set
            {
                // Every assignment of true raises OnChannelAccepted, even if the channel was
                // already accepted.
                bAccepted = value;
                if (bAccepted )
                {
                    if (OnChannelAccepted != null)
                        OnChannelAccepted.Invoke(this);
                }
            }
        }


        /// <summary>
        /// A positive value keeps up to that many recent bytes across calls, so an aborted or
        /// timed-out protocol can be rescanned. Zero or less processes each batch by itself.
        /// </summary>
        public int BufferSize
        {
            get { return BufferSize_; }
            set
            {
                BufferSize_ = value;
            }
        }

        private int BufferSize_;

        int ProtocolCount;

        public Channel()
        {
            Queue q = new Queue();
            protocols.OnItemInserted +=new Del_PC_ItemInsertion(protocols_OnItemInserted);
            // Queue.Synchronized makes each single queue operation thread-safe; a Count check
            // followed by Dequeue is still two separate calls.
            syncedreceivedProtocols = Queue.Synchronized(q);
            queueListener.Interval = 1;
            queueListener.Tick += new EventHandler(queueListener_Tick);
            syncedException = Queue.Synchronized(new Queue());
            syncedStatusChange = Queue.Synchronized(new Queue());
            syncedDumpProtocols = Queue.Synchronized(new Queue());
        }

        #region Start, Stop and Initializer
        public double QueueListenerInterval
        {
            get { return queueListener.Interval; }
            set { queueListener.Interval = (int)value; }
        }
        /// <summary>
        /// Set while QLTick runs, so a nested tick returns at once.
        /// </summary>
        private bool queueLocked;

        public Queue DumpProtocols
        {
            get { return syncedDumpProtocols; }
        }

        /// <summary>
        /// Source must be set before Start. Accepted is reset without raising OnChannelAccepted,
        /// because that event only fires for true.
        /// </summary>
        public virtual void Start()
        {
            bStoped=false; 
            bStopping=false;
            bStarted = true;
            queueListener.Enabled = true;
            this.Accepted = false;
            source.Start();
        }

        /// <summary>
        /// Only signals the source. Call WaitTillStopped afterwards to block until the source has
        /// stopped and to set Stopped.
        /// </summary>
        public virtual void Stop()
        {
            if (bStoped)
                return;

            bStarted = false;
            bStopping = true;
            source.Stop();
        }

        public void WaitTillStopped()
        {
            // Does nothing unless Stop was called since the last wait.
            if (bStopping)
            {
                ((LogFile)StdLogFile.LogFile).Log("wts " + source.Name);
                source.WaitTillStopped();
                bStoped = true;
                bStopping = false;
            }
        }

        public void CleanUp()
        {
            // Nulling queueListener below makes later CleanUp calls do nothing. The channel is
            // stopped here but not waited for.
            if (queueListener != null)
            {
                queueListener.Stop();
                queueListener.Dispose();
                queueListener = null;
                this.Stop();
                if (syncedDumpProtocols != null)
                {
                    syncedDumpProtocols.Clear();
                }
                if (syncedreceivedProtocols != null)
                {
                    syncedreceivedProtocols.Clear();
                }
                if (syncedStatusChange != null)
                {
                    syncedStatusChange.Clear();
                }
                if (syncedException!=null)
                {
                    syncedException.Clear();
                }
                if (protocols != null)
                {
                    protocols.Clear();
                }
            }
        }
        #endregion

        #region Event Dispatchers
        //  a protocol was received from the virtual data source
        public void ProtocolReceived(ProtocolEvent ev)
        {
            syncedreceivedProtocols.Enqueue(ev);
            // The protocol is reset right away, while its event waits in the queue until the next
            // tick.
            ev.Protocol.ResetReceiving();
        }

        public void DumpProtocolReceived(ProtocolEvent ev)
        {
            // Tells the next tick to raise OnProtocolReceived once with a null event, whether the
            // dump went to the special handler or to the queue.
            dumpDataReceived = true;
            if (SpecialDumpProtocolDelegate != null)
            {
                // The special handler runs synchronously on the calling thread, bypassing the
                // queue.
                SpecialDumpProtocolDelegate.Invoke(this,ev);
            }
            else
            {
                // When more than 500 events are waiting, all are dropped before the new one is
                // added. For example, with 501 queued, the queue is cleared and then holds 1.
                if (syncedDumpProtocols.Count > MAX_DUMP_QUEUE_CNT)
                {
                    syncedDumpProtocols.Clear();
                }
                syncedDumpProtocols.Enqueue(ev);
            }
            ev.Protocol.ResetReceiving();
        }

        // a status info has been received
        public void StatusInfoReceived(ProtocolEvent ev )
        {
            // Status info shares the received-protocol queue but leaves the protocol's receive
            // state alone.
            syncedreceivedProtocols.Enqueue(ev);
        }

        // if bytes were received this goes here
        int lastPosition;
        /// <summary>
        /// lastPosition is the index in data where scanning resumes, and acquirePosition is the
        /// index where the current protocol acquired the stream; both persist between calls.
        /// </summary>
        int acquirePosition;

        /// <summary>
        /// Feeds incoming bytes to the protocols under lock(this), which serialises it with the
        /// Reset methods. A null array means the current protocol timed out: it is dropped and the
        /// buffered bytes are rescanned from one past its acquire position. Otherwise, with
        /// BufferSize above zero, the bytes join the rolling buffer and the whole buffer is
        /// scanned; without a buffer, only the new bytes are scanned.
        /// </summary>
        private void source_OnBytesReceived(IVirtualDataSource sender, byte[] newbytes, uint uiSize)
        {
            // Any exception ends processing of this batch and is dropped.
            try
            {
                lock (this)
                {

                    byte[] data = newbytes;
                    if (newbytes == null)
                    {
                        lastPosition = acquirePosition + 1;
                        if (currentProtocol != null)
                        {
                            currentProtocol.ResetReceiving();
                        }
                        currentProtocol = null;
                        data = (byte[])dataList.ToArray(typeof(byte));
                        uiSize = (uint)dataList.Count;
                    }
                    else
                    {
                        if (BufferSize > 0)
                        {
                            for (int i = 0; i < uiSize; i++)
                            {
                                dataList.Add(data[i]);
                            }
                            // Trimming keeps the newest BufferSize bytes and shifts lastPosition
                            // by the same amount. Example: BufferSize 8, 6 stored, 4 arriving: the
                            // 2 oldest are dropped and position 5 becomes 3.
                            if (dataList.Count > BufferSize)
                            {
                                lastPosition -= dataList.Count - BufferSize;
                                dataList.RemoveRange(0, dataList.Count - BufferSize);
                                if (lastPosition < 0)
                                {
                                    lastPosition = 0;
                                }
                            }
                            data = (byte[])dataList.ToArray(typeof(byte));
                            uiSize = (uint)dataList.Count;
                        }
                        else
                        {
                            lastPosition = 0;
                        }
                        // With no protocol in progress, the scan starts at the beginning of data.
                        if (currentProtocol == null)
                        {
                            lastPosition = 0;
                        }
                    }
                    int datPos = 0;
                    // Each pass scans from lastPosition until a protocol completes or aborts. The
                    // loop ends through the closing lastPosition++ once the end of data is passed.
                    while (lastPosition < uiSize)
                    {
                        datPos = lastPosition;
                        bool bReset = false;
                        for (; datPos < uiSize; datPos++)
                        {
                            if (currentProtocol == null)
                            {
                                // Protocols are offered the byte in collection order, and the
                                // first to return Acquire takes the stream; the rest do not see
                                // that byte.
                                foreach (Protocol proto in protocols)
                                {
                                    if (proto.OnByteReceived(sender, data[datPos]) == StreamControl.Acquire)
                                    {
                                        currentProtocol = proto;
                                        acquirePosition = datPos;
                                        // ProtocolTimeout is set while a protocol holds the stream
                                        // and cleared when it completes or aborts.
                                        Source.ProtocolTimeout = true;
                                        break;
                                    }
                                }
                                if (currentProtocol == null)
                                {
                                    lastPosition++;
                                }
                            }
                            else
                            {
                                StreamControl ctrl = currentProtocol.OnByteReceived(sender, data[datPos]);
                                if (ctrl == StreamControl.Abort)
                                {
                                    bReset = true;
                                    if (BufferSize > 0)
                                    {
                                        // With a buffer, lastPosition returns to the acquiring
                                        // byte and the closing ++ moves it one on, so the bytes
                                        // after it are offered to all protocols again.
                                        lastPosition = acquirePosition;
                                        acquirePosition = -1;
                                    }
                                    Source.ProtocolTimeout = false;
                                }
                                else if (ctrl == StreamControl.Complete)
                                {
                                    if (BufferSize > 0)
                                    {
                                        // Consumed bytes up to and including datPos leave the
                                        // buffer, and lastPosition -1 becomes 0 after the closing
                                        // ++.
                                        dataList.RemoveRange(0, datPos + 1);
                                        uiSize = (uint)dataList.Count;
                                        data = (byte[])dataList.ToArray(typeof(byte));
                                        lastPosition =-1;
                                    }
                                    else
                                    {
                                        // Without a buffer, the closing ++ resumes scanning right
                                        // after the completing byte.
                                        lastPosition = datPos;
                                    }
                                    bReset = true;
                                    Source.ProtocolTimeout = false;
                                }
                            }
                            if (bReset)
                            {
                                currentProtocol.ResetReceiving();
                                currentProtocol = null;
                                break;
                            }
                            else if (currentProtocol != null)
                            {
                                // While a protocol holds the stream, lastPosition tracks the last
                                // byte fed to it, so reaching the end of data leaves it at uiSize
                                // - 1.
                                lastPosition = datPos;
                            }
                        }
                        if (newbytes == null)
                        {
                            // On a timeout pass, a protocol still open at the end of the buffer is
                            // dropped, and scanning restarts one byte after its acquire position.
                            if ((currentProtocol != null) && (lastPosition==uiSize-1))
                            {
                                ((LogFile)StdLogFile.LogFile).Log("P TO restart");
                                lastPosition = acquirePosition;
                                if (currentProtocol != null)
                                {
                                    currentProtocol.ResetReceiving();
                                }
                                currentProtocol = null;
                                data = (byte[])dataList.ToArray(typeof(byte));
                                uiSize = (uint)dataList.Count;
                            }
                        }
                        lastPosition++;
                    }
                    // The buffer is kept only while a protocol is in progress, so it can be
                    // rescanned after an abort or timeout.
                    if (currentProtocol == null)
                    {
                        dataList.Clear();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void DisplayBuffer(byte[] buf, int startIndex, int cnt, bool crlf)
        {
            int iDiff = ((buf.Length) - startIndex) - cnt;
            if (iDiff < 0)
            {
                cnt += iDiff;
                if (cnt <= 0)
                    return;
            }
            for (int i = startIndex; i < (startIndex+cnt); i++)
            {
            }
        }

        private void source_OnStatusInfoReceived(IVirtualDataSource sender, object statusInfo)
        {
            // Status info from the source goes to the first protocol only.
            Protocols[0].OnStatusInfoReceived(statusInfo);
        }

        private void protocols_OnItemInserted(Protocol protocol)
        {
            // Every inserted protocol gets this channel as its Parent.
            protocol.Parent = this;
        }

        private void queueListener_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        private void source_OnException(IVirtualDataSource source, System.Exception ex)
        {
            // Queued for the timer, which passes it to OnChannelException.
            ChannelException exc = new ChannelException();
            exc.SourceException = ex;
            exc.Source = source;
            exc.RaisingChannel = this;
            syncedException.Enqueue(exc);
        }

        private void source_OnStatusChange(IVirtualDataSource source, DataSourceStatus status)
        {
            ChannelStatusChange stateChange = new ChannelStatusChange();
            stateChange.Source = source;
            stateChange.RaisingChannel = this;
            stateChange.SourceStatus = status;
            syncedStatusChange.Enqueue(stateChange);
        }
        #endregion

        #region Clear and Reset Data and Buffers
        public void ResetReceive()
        {
            lock (this)
            {
                foreach (Protocol proto in protocols)
                {
                    proto.ResetReceiving();
                }
            }
        }

        /// <summary>
        /// Also drops the protocol in progress, so the next byte is offered to all protocols again.
        /// </summary>
        public void ResetReceiveAndProtocol()
        {
            lock (this)
            {
                ResetReceive();
                currentProtocol = null;
            }
        }

        public void ResetBuffer()
        {
            lock (this)
            {
                dataList.Clear();
            }
        }

        public void ResetChannel()
        {
            lock (this)
            {
                ResetReceive();
                ResetBuffer();
                currentProtocol = null;
            }
        }
        #endregion

        #region Protocol Information Receiver Thread
        public ProtocolCollection Protocols
        {
            get { return protocols; }
        }

        public IVirtualDataSource Source
        {
            get
            {
                return source;
            }
            set
            {
                // The channel subscribes to bytes, status info, exceptions and status changes of
                // the assigned source.
                if ((value != source))
                {
                    if (source != null)
                    {
                        source.OnBytesReceived -= source_OnBytesReceived;
                    }
                }
                source = value;
                source.OnBytesReceived += this.source_OnBytesReceived;
                source.OnStatusInfoReceived += this.source_OnStatusInfoReceived;
                source.OnException += this.source_OnException;
                source.OnStatusChange += this.source_OnStatusChange;
            }
        }


        /// <summary>
        /// start processing the queued Information
        /// </summary>
        public void UnlockQueue()
        {
            // Lets a handler running inside QLTick allow later ticks to proceed. If a handler
            // throws, queueLocked stays set and ticks return early until this is called.
            queueLocked=false;
        }

        bool dumpDataReceived;
        private void queueListener_Tick(object sender, EventArgs e)
        {
            try
            {
                QLTick();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Drains the queues in order: a dump notification, then received protocols, exceptions and
        /// status changes. Each queue is limited to its count at the start, so items added
        /// meanwhile wait for the next tick.
        /// </summary>
        private void QLTick()
        {
            if (queueLocked)
                return;

            queueLocked = true;
            if (dumpDataReceived)
            {
                if (OnProtocolReceived != null)
                {
                    dumpDataReceived = false;
                    // A null event tells OnProtocolReceived handlers that dump data waits in
                    // DumpProtocols; the flag is only cleared once a handler exists.
                    OnProtocolReceived.Invoke(this,null);
                }
            }
            int iQCnt = this.syncedreceivedProtocols.Count;
            while (iQCnt > 0)
            {
                ProtocolEvent ev = null;
                // Count is checked again because CleanUp can empty the queue after the snapshot.
                if (this.syncedreceivedProtocols.Count > 0)
                {
                    ev = this.syncedreceivedProtocols.Dequeue() as ProtocolEvent;
                }
                iQCnt--;
                if (ev != null)
                {
                    if (OnProtocolReceived != null)
                    {
                        ProtocolCount++;
                        OnProtocolReceived.Invoke(this, ev);
                        // Events are disposed after their handlers run; without a handler they are
                        // dequeued and dropped undisposed.
                        ev.Dispose();
                    }
                }
            }

            iQCnt = syncedException.Count;
            while (iQCnt > 0)
            {
                // Without a handler, exceptions are not dequeued and stay in the queue.
                if (OnChannelException != null)
                   OnChannelException.Invoke(this, (ChannelException)(syncedException.Dequeue()));
                iQCnt--;
            }
            iQCnt = syncedStatusChange.Count;
            while (iQCnt > 0)
            {
                ChannelStatusChange change = (ChannelStatusChange)(syncedStatusChange.Dequeue());
                iQCnt--;
                // bSourceClosed reflects only the last status dequeued.
                if (change.SourceStatus == DataSourceStatus.Closed)
                {
                    bSourceClosed = true;
                }
                else
                {
                    bSourceClosed = false;
                }
                if (OnStatusChange != null)
                {
                    OnStatusChange.Invoke(this,change);
                }
            }
            // The timer stops only when the channel has been stopped and the source last reported
            // Closed.
            if (bStoped && bSourceClosed)
            {
                queueListener.Enabled = false;
            }
            queueLocked = false;
        }
        #endregion


        #region OnDataReceived event stuff
        public event ChannelDel_OnProtocolReceived OnProtocolReceived;
        public event Del_OnChannelException OnChannelException;
        public event Del_OnChannelStatusChange OnStatusChange;
        public event Del_OnChannelAccepted OnChannelAccepted;


        #endregion

        private void DisplayData(byte data)
        {
            if (data == 10)
            {
            }
        }

        private string ConvertData(byte data)
        {
            string str;
            // Printable ASCII, codes 32 to 126, becomes its character, and anything else becomes a
            // dot.
            if ((data >= 32) && (data < 127))
            {
                str = Convert.ToString(Convert.ToChar(data));
            }
            else
            {
                str = ".";
            }
            return str;
        }

    }
}
