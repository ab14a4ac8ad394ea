/*
 * Runs a device search over a group of channels. Start empties the channel list and raises the
 * starting events, so only channels added by their handlers are started. Those are either the
 * channels named in the stored accepted list or, filter by filter, the channels whose source names
 * match. Each acceptance triggers StopAllNotAccepted, which stops the rest once enough devices are
 * accepted and records the accepted names. Serialize and Deserialize save and restore those names,
 * so a later Start goes straight to the known devices.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using MELTAZA.Galmevia.MelriRex.Common;
using System.Runtime;


using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;

namespace MELTAZA.PETS.VelnoRo
{
	[ToolboxBitmap(typeof(ResourceFinder), "VelnoRo.server.png")]

	public class ChannelContainer : System.ComponentModel.Component
	{
		public bool CloseUnusedChannelsParallel
		{
			get { return CloseUnusedChannelsParallel_; }
			set { CloseUnusedChannelsParallel_ = value; }
		}
		private bool CloseUnusedChannelsParallel_ = true;

        private BusFilterItemCollection Filter_ = new BusFilterItemCollection();
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BusFilterItemCollection Filters
        {
            get
            {
                if (Filter_ == null)
                {
                    Filter_ = new BusFilterItemCollection();
                }
                return Filter_;
            }
            set
            {
                Filter_ = value;
            }
        }
        private int CurrentFilterIndex_;
		
		
		private ChannelCollection channels = new ChannelCollection();
        [Browsable(false)]
        public ChannelCollection Channels
        {
            get { return channels; }
        }

        ArrayList listAcceptedNames = new ArrayList();
        public ArrayList ListAcceptedNames
        {
            get { return listAcceptedNames; }
        }

        public event InitChannel OnInitChannel;


        public event OnChannelContainerStarted OnChannelContainerStarted;
        public event OnChannelContainerStarted OnChannelContainerStarting;

        public event OnChannelContainerStopped OnChannelContainerStopped;
        public event OnChannelContainerStopped OnChannelContainerStopping;

        public event OnChannelContainerDeviceSearch OnBeginDeviceSearch;
        public event OnChannelContainerDeviceSearch OnDeviceSearchComplete;
        public event OnChannelContainerDeviceSearch OnDeviceSearchCompleting;

        bool bEnteredStopAllNotAccepted;
        bool bSearchComplete;

		VirtualDeviceCollection devices = new VirtualDeviceCollection();
        [Browsable(false)]
		public VirtualDeviceCollection Devices
		{
			get { return devices;  }
		}

        bool bStarted;

        [Browsable(false)]
        public bool Started
        {
        	get { return bStarted; }
        }

        int iNumberOfDevicesToSeachFor = 1;

        [Browsable(false)]
        public int NumberOfDevicesToSearchFor
        {
        	get { return iNumberOfDevicesToSeachFor; }
        	set { iNumberOfDevicesToSeachFor = value; }
        }
		
		

        public ChannelContainer()
		{
			InitializeComponent();
			this.Channels.ItemInserted += new Del_CC_ItemInsertion(this.Channels_ItemInserted);
			this.devices.ItemInserted += new VirtualDeviceCollection_DeviceInserted(devices_ItemInserted);
		}

		public ChannelContainer(System.ComponentModel.IContainer container)
		{
			///
			/// Erforderlich für die Unterstützung des Windows.Forms-Klassenkompositions-Designers
			///
			container.Add(this);
			InitializeComponent();
			this.Channels.ItemInserted += new Del_CC_ItemInsertion(this.Channels_ItemInserted);
			this.devices.ItemInserted += new VirtualDeviceCollection_DeviceInserted(devices_ItemInserted);
		}



		public void Restart()
		{
			// Clearing the accepted names makes the following Start search through the filters
			// again instead of reopening the last devices.
			Stop();
			this.listAcceptedNames.Clear();
            Start();
		}
		public void CleanUp()
		{
			foreach (Channel chan in channels)
			{
				chan.Source.CleanUp();
				chan.CleanUp();
			}
			channels.Clear();
			GC.Collect();
		}

		public void Start()
		{
		    if (bStarted)
               return;
            bSearchComplete = false;
			bStarted = true;
			// CleanUp and Clear leave Channels empty, so the loops below only see channels added
			// by handlers of the starting, started or device search events.
			CleanUp();
			Channels.Clear();
		    if (OnChannelContainerStarting != null)
		    {
                OnChannelContainerStarting();
		    }
			if (this.OnChannelContainerStarted != null)
			{
				this.OnChannelContainerStarted();
			}
            if ((listAcceptedNames.Count == 0) && (OnBeginDeviceSearch != null))
            {
				this.OnBeginDeviceSearch();
			}

            // Each Start overwrites any value set through NumberOfDevicesToSearchFor with the
            // number of registered devices.
            NumberOfDevicesToSearchFor = devices.Count;
            if (listAcceptedNames.Count > 0)
			{
				bool bAcceptedFound = false;
				foreach (Channel channel in Channels)
				{
					foreach (string acceptedName in listAcceptedNames)
					{
						if (channel.Source.Name == acceptedName)
						{
							channel.Start();
							bAcceptedFound = true;
						}
					}
				}
				// If none of the remembered names belongs to a current channel, the full filter
				// search runs instead.
				if (!bAcceptedFound)
				{
					this.StartFilterIndex(0);
				}
			}
			else
			{
				this.StartFilterIndex(0);
			}
		}

        public void StartFilterIndex(int index)
    	{
			// Without filters, every channel is started, 100 ms apart.
			if (this.Filter_.Count==0)
			{
				foreach (Channel channel in this.Channels)
				{
					channel.Start();
					System.Threading.Thread.Sleep(100);
				}
			}
			else
			{
				this.CurrentFilterIndex_ = index;
				this.timerFilter.Enabled=false;
				// The filter's WaitTime is the number of milliseconds before the timer moves to
				// the next filter. Channels started by earlier filters keep running.
				this.timerFilter.Interval = Filter_[index].WaitTime;
				bool bSourceFound = false;
				foreach (Channel channel in Channels)
				{
					if (Filter_[index].Match(channel.Source.Name))
					{
						channel.Start();
						System.Threading.Thread.Sleep(100);
						bSourceFound = true;
					}
				}
				// With no matching channel, the next filter is tried at once; after the last
				// filter, nothing more is started.
				if (bSourceFound==false)
				{
					this.startNextFilterEntry();	
				}
				this.timerFilter.Enabled=true;
			}
		}

		public void Stop()
		{
    		this.timerFilter.Enabled =	false;
			if (!bStarted) 
                return;
			if (this.OnChannelContainerStopping != null)
			{
				this.OnChannelContainerStopping();
			}
			// All channels are asked to stop before any is waited on, so their sources shut down
			// together rather than one after another.
			foreach (Channel channel in Channels)
			{
				channel.Stop();
			}
			foreach (Channel channel in Channels)
			{
				channel.WaitTillStopped();
				channel.CleanUp();
			}
			bStarted=false;
			if (this.OnChannelContainerStopped != null)
			{
				this.OnChannelContainerStopped();
			}
		}

		/// <summary>
		/// Writes the version, the count and then each accepted name; Deserialize reads them back
		/// in this order with a compatible formatter.
		/// </summary>
		public void Serialize(Stream stream, IFormatter formatter)
		{
			double dVersion = 1.0;
            formatter.Serialize(stream, dVersion);
			int Count = this.listAcceptedNames.Count;
            formatter.Serialize(stream,Count);
			foreach (String s in listAcceptedNames)
			{
				formatter.Serialize(stream,s);
			}

		}

		public void Deserialize(Stream stream, IFormatter formatter)
		{
			// The version is read to advance the stream but is not checked.
			double dversion = (double)  formatter.Deserialize(stream);
			int Count =(int)  formatter.Deserialize(stream);
			listAcceptedNames.Clear();
			for (int i = 0; i < Count;i++)
			{
				String str = (string) formatter.Deserialize(stream);
				listAcceptedNames.Add(str);
			}	  
		}
        
        public void StopAllNotAccepted()
        {
            // While one call runs, another returns at once. After a completed search, further
            // acceptances are ignored until Start resets bSearchComplete.
            if ((bEnteredStopAllNotAccepted)||(bSearchComplete)) 
                return;
            bEnteredStopAllNotAccepted = true;
            int iAccpCount = 0;
            foreach (Channel ch in Channels)
            {
                if (ch.Accepted)
                {
                    iAccpCount++;
                }
            }
            // Example: NumberOfDevicesToSearchFor is 2, channels A and B are accepted and C is
            // running unaccepted. C is stopped and the list becomes the source names of A and B.
            if (iAccpCount >= NumberOfDevicesToSearchFor)
            {
                this.timerFilter.Enabled = false;
                if (OnDeviceSearchCompleting != null)
                {
                    OnDeviceSearchCompleting();
                }
                ArrayList stopList = new ArrayList();
                foreach (Channel channel in Channels)
                {
                    // Channel.Stopped only turns true in WaitTillStopped, so a channel stopped
                    // earlier but never waited on is selected again.
                    if ((!channel.Accepted)&&(!channel.Stopped))
                    {
                        stopList.Add(channel);
                        channel.Stop();
                    }
                }
                // Unless closing runs in parallel, each stopped channel is waited for in turn
                // before the names are recorded.
                if (!CloseUnusedChannelsParallel_)
                {
                    foreach (Channel channel in stopList)
                    {
                        channel.WaitTillStopped();
                    }
                }
                // The list is rebuilt from the accepted channels.
                this.listAcceptedNames.Clear();
                // After Clear the count is 0, so the names are refilled whenever
                // NumberOfDevicesToSearchFor is not zero.
                if (this.listAcceptedNames.Count != NumberOfDevicesToSearchFor)
                {
                    foreach (Channel channel in Channels)
                    {
                        if (channel.Accepted)
                        {
                            this.listAcceptedNames.Add(channel.Source.Name);
                        }
                    }
                }
                if (OnDeviceSearchComplete != null)
                {
                    OnDeviceSearchComplete();
                }
                bSearchComplete = true;
            }
            bEnteredStopAllNotAccepted = false;
        }

		#region interne Methoden
		private void Channels_ItemInserted(Channel channel)
		{
			// Every added channel reports its acceptance to StopAllNotAccepted, and OnInitChannel
			// lets handlers configure it.
			channel.OnChannelAccepted +=new Del_OnChannelAccepted(Channel_OnChannelAccepted);
            if (this.OnInitChannel != null)
            {
                this.OnInitChannel(this, channel);
            }
		}

		private void Channel_OnChannelAccepted(Channel channel)
		{
            StopAllNotAccepted();
		}

		private void devices_ItemInserted(VirtualDevice device)
		{
		}


		private void timerFilter_Tick(object sender, System.EventArgs e)
		{
			// The timer is switched off first; StartFilterIndex enables it again if another filter
			// is started.
			this.timerFilter.Enabled =false;
			this.startNextFilterEntry();
		}
		
		private void startNextFilterEntry()
		{
			if (CurrentFilterIndex_+1 < Filter_.Count)
			{
				CurrentFilterIndex_++;
				this.StartFilterIndex(CurrentFilterIndex_);
			}
		}

		#endregion
		#region Designer-Support-Code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
						}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerFilter = new System.Windows.Forms.Timer(this.components);
			this.timerFilter.Tick += new System.EventHandler(this.timerFilter_Tick);
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerFilter;
		#endregion
	}
}
