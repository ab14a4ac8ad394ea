using System;

namespace MELTAZA.PETS.VelnoRo
{
    public delegate void Del_OnBytesReceived(IVirtualDataSource sender, byte[] newbytes, uint uiSize);
    public delegate void Del_OnStatusInfoReceived(IVirtualDataSource sender, object statusInfo);
    public delegate void Del_OnSourceException(IVirtualDataSource sender, Exception ex);
    public delegate void Del_OnSourceStatusChange(IVirtualDataSource sender, DataSourceStatus status);

    public delegate void ChannelDel_OnProtocolReceived(Channel channel, ProtocolEvent ev);
    public delegate void Del_OnChannelException(Channel channel, Channel.ChannelException ex);
    public delegate void Del_OnChannelStatusChange(Channel channel, Channel.ChannelStatusChange status);
    public delegate void Del_OnChannelAccepted(Channel channel);

    public delegate void InitChannel(ChannelContainer sender, Channel channel);
    public delegate void OnChannelContainerStarted();
    public delegate void OnChannelContainerStopped();
    public delegate void OnChannelContainerDeviceSearch();

    public enum DataSourceStatus
    {
        Closed,
        Opened,
        Running,
        InternalError,
        PinStatusChange,
    }

    /// <summary>
    /// Inclusive keeps the sources a filter matches, Exclusive the others.
    /// </summary>
    public enum MatchMode
    {
        Inclusive,
        Exclusive,
    }

    /// <summary>
    /// Or: one filter part must match; And: all must.
    /// </summary>
    public enum MatchMethod
    {
        Or,
        And,
    }

    /// <summary>
    /// A byte stream a channel reads from and writes to, such as a serial port. Bytes, status
    /// changes and errors arrive on the source's own thread.
    /// </summary>
    public interface IVirtualDataSource
    {
        string Name { get; }

        /// <summary>
        /// Set by the channel while a frame is in progress; a source that then gets no bytes for
        /// a while reports a null chunk, so the channel drops the frame.
        /// </summary>
        bool ProtocolTimeout { get; set; }

        bool LifeSignObservation { get; set; }

        void Start();
        void Stop();
        void WaitTillStopped();
        void CleanUp();

        /// <summary>
        /// info tells the source what the bytes are for, e.g. a DTRCtrlCmdTag switches a line.
        /// </summary>
        void OnSendBytes(byte[] bytes, uint uiSize, object info);

        event Del_OnBytesReceived OnBytesReceived;
        event Del_OnStatusInfoReceived OnStatusInfoReceived;
        event Del_OnSourceException OnException;
        event Del_OnSourceStatusChange OnStatusChange;
    }
}
