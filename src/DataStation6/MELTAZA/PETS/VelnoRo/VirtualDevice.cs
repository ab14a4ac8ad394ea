using System;
using System.Collections;

namespace MELTAZA.PETS.VelnoRo
{
    public delegate void VirtualDeviceCollection_DeviceInserted(VirtualDevice device);

    public enum DeviceConnectionState
    {
        Disconnected,
        Connected,
        TimedOut,
    }

    public class VirtualDeviceCollection : CollectionBase
    {
        public event VirtualDeviceCollection_DeviceInserted ItemInserted;

        public void Add(VirtualDevice device)
        {
            List.Add(device);
        }

        public VirtualDevice this[int index]
        {
            get { return (VirtualDevice)List[index]; }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            if (ItemInserted != null)
                ItemInserted((VirtualDevice)value);
        }
    }

    /// <summary>
    /// A device searched for on the channels of its container, one channel per data source.
    /// Every SearchInterval ms an alive command goes to each started channel; the first channel
    /// whose frame the device accepts (OnProtocolReceived returns true) becomes Channel and the
    /// device counts as connected. While AutoDeviceTimeoutDetection is on, DeviceTimeout ms
    /// without an accepted frame report TimedOut.
    /// </summary>
    public class VirtualDevice
    {
        private ChannelContainer channelContainer = new ChannelContainer();
        private Channel channel;
        private IVirtualDataSource[] dataSources;
        private System.Windows.Forms.Timer timerAlive = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer timerDeviceTimeout = new System.Windows.Forms.Timer();
        private int searchInterval;
        private int deviceTimeout;
        private bool autoDeviceTimeoutDetection;
        private bool disableDeviceSearch;
        private bool passiveConnectionSetup;
        private bool connected;
        private bool receivedSinceAlive;
        protected bool bForceAliveCmd = true;
        protected bool relaxedDeviceTimoutActive;

        public VirtualDevice()
        {
            channelContainer.Devices.Add(this);
            channelContainer.OnInitChannel += new InitChannel(channelContainer_OnInitChannel);
            channelContainer.OnChannelContainerStarting += new OnChannelContainerStarted(channelContainer_Starting);
            timerAlive.Tick += new EventHandler(timerAlive_Tick);
            timerDeviceTimeout.Tick += new EventHandler(timerDeviceTimeout_Tick);
        }

        public ChannelContainer ChannelContainer
        {
            get { return channelContainer; }
        }

        /// <summary>
        /// The channel the device answered on; null until then.
        /// </summary>
        public Channel Channel
        {
            get { return channel; }
        }

        /// <summary>
        /// The sources a channel is opened on at each Start.
        /// </summary>
        public IVirtualDataSource[] DataSources
        {
            get { return dataSources; }
            set { dataSources = value; }
        }

        public bool Connected
        {
            get { return connected; }
        }

        public int SearchInterval
        {
            get { return searchInterval; }
            set
            {
                searchInterval = value;
                if (value > 0)
                    timerAlive.Interval = value;
                else
                    timerAlive.Enabled = false;
            }
        }

        public int DeviceTimeout
        {
            get { return deviceTimeout; }
            set
            {
                deviceTimeout = value;
                if (value > 0)
                    timerDeviceTimeout.Interval = value;
            }
        }

        public bool AutoDeviceTimeoutDetection
        {
            get { return autoDeviceTimeoutDetection; }
            set
            {
                autoDeviceTimeoutDetection = value;
                if (!value)
                    timerDeviceTimeout.Enabled = false;
                else if (connected)
                    RestartDeviceTimeout();
            }
        }

        /// <summary>
        /// Stops the alive commands and the acceptance of new channels.
        /// </summary>
        public bool DisableDeviceSearch
        {
            get { return disableDeviceSearch; }
            set { disableDeviceSearch = value; }
        }

        /// <summary>
        /// The device makes itself known; no alive commands are sent.
        /// </summary>
        public bool PassiveConnectionSetup
        {
            get { return passiveConnectionSetup; }
            set { passiveConnectionSetup = value; }
        }

        public virtual void Start()
        {
            channelContainer.Start();
            if (searchInterval > 0)
                timerAlive.Enabled = true;
        }

        public virtual void Stop()
        {
            timerAlive.Enabled = false;
            timerDeviceTimeout.Enabled = false;
            channelContainer.Stop();
            if (connected || channel != null)
                fireConnectionState(channel, DeviceConnectionState.Disconnected);
        }

        public virtual void DisposeEx()
        {
            Stop();
            channelContainer.CleanUp();
            timerAlive.Dispose();
            timerDeviceTimeout.Dispose();
        }

        /// <summary>
        /// Gives the device one extra DeviceTimeout before it counts as lost, e.g. while a slow
        /// command runs.
        /// </summary>
        public void SetRelaxedDeviceTimeout()
        {
            relaxedDeviceTimoutActive = true;
            RestartDeviceTimeout();
        }

        public void ResetRelaxedDeviceTimeout()
        {
            relaxedDeviceTimoutActive = false;
            RestartDeviceTimeout();
        }

        /// <summary>
        /// Returns true when the frame belongs to this device.
        /// </summary>
        protected virtual bool OnProtocolReceived(ProtocolEvent ev)
        {
            return false;
        }

        /// <summary>
        /// Adds the device's protocols to a new channel.
        /// </summary>
        protected virtual void OnInitChannel(ChannelContainer sender, Channel channel)
        {
        }

        protected virtual void OnDeviceConnectionStateInternal(Channel channel, DeviceConnectionState state)
        {
        }

        protected virtual void OnSendAliveCommand(Channel channel)
        {
        }

        protected virtual void timerDeviceTimeout_Tick(object sender, EventArgs e)
        {
            timerDeviceTimeout.Enabled = false;
            fireConnectionState(channel, DeviceConnectionState.TimedOut);
        }

        /// <summary>
        /// Connected binds the device to channel and accepts the channel in its container.
        /// </summary>
        protected void fireConnectionState(Channel channel, DeviceConnectionState state)
        {
            if (state == DeviceConnectionState.Connected)
            {
                this.channel = channel;
                connected = true;
                if (!channel.Accepted)
                    channel.Accepted = true;
                if (autoDeviceTimeoutDetection)
                    RestartDeviceTimeout();
            }
            else
            {
                connected = false;
                timerDeviceTimeout.Enabled = false;
                if (state == DeviceConnectionState.Disconnected)
                    this.channel = null;
            }
            OnDeviceConnectionStateInternal(channel, state);
        }

        private void RestartDeviceTimeout()
        {
            if (autoDeviceTimeoutDetection && connected && deviceTimeout > 0)
            {
                timerDeviceTimeout.Enabled = false;
                timerDeviceTimeout.Enabled = true;
            }
        }

        private void channelContainer_Starting()
        {
            channel = null;
            connected = false;
            if (dataSources == null)
                return;
            foreach (IVirtualDataSource source in dataSources)
            {
                Channel ch = new Channel();
                ch.Source = source;
                channelContainer.Channels.Add(ch);
            }
        }

        private void channelContainer_OnInitChannel(ChannelContainer sender, Channel channel)
        {
            channel.OnProtocolReceived += new ChannelDel_OnProtocolReceived(channel_OnProtocolReceived);
            OnInitChannel(sender, channel);
        }

        private void channel_OnProtocolReceived(Channel ch, ProtocolEvent ev)
        {
            // A null event only announces queued dump frames.
            if (ev == null)
                return;
            if (connected && ch != channel)
                return;
            if (OnProtocolReceived(ev))
            {
                receivedSinceAlive = true;
                if (!connected && !disableDeviceSearch)
                    fireConnectionState(ch, DeviceConnectionState.Connected);
                else
                    RestartDeviceTimeout();
            }
        }

        private void timerAlive_Tick(object sender, EventArgs e)
        {
            if (passiveConnectionSetup || disableDeviceSearch)
                return;
            if (connected && channel != null)
            {
                // While connected, traffic since the last tick stands for the alive command
                // unless it is forced.
                if (bForceAliveCmd || !receivedSinceAlive)
                    OnSendAliveCommand(channel);
            }
            else
            {
                foreach (Channel ch in channelContainer.Channels)
                {
                    if (ch.Started)
                        OnSendAliveCommand(ch);
                }
            }
            receivedSinceAlive = false;
        }
    }
}
