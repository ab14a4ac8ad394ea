/*
 * Graph control that sets up its base plot for two coloured channels and shares one static EMG
 * byte buffer among every instance. A static count rises when a window handle is created and falls
 * when one is destroyed. When the last handle goes, the buffer is dropped, so the next OnSetting
 * allocates a new one.
 */
namespace MELTAZA.ELNOREN.Editors
{
    using System;

    public class MyoGraph : MELTAZA.Galmevia.MYOGRAPH.OBMyoGraph
    {
        /// <summary>
        /// Number of instances whose window handle currently exists.
        /// </summary>
        static int _istance;

		// special myograph settings
		public static byte[] emgBuffer = null;

        public MyoGraph()
        {
            InitializeComponent();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _istance++;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            _istance--;
            // Frees the shared buffer once no instance holds a handle.
            if (_istance <= 0)
            {
                emgBuffer = null;
            }
        }

        protected override void OnSetting()
        {
            base.OnSetting();
            base.EleScale = 2.55;
            base.BlockTime = 5;
            base.EleChannelMask = 0xC000;
            base.BlockSize = 2;
            //create the buffer
            if (emgBuffer == null)
            {
                // Allocated once, sized by the base EMGBufferSize, and reused by later instances.
                emgBuffer = new byte[EMGBufferSize];
            }
            base.SetEleColor(new System.Drawing.Color[] { System.Drawing.Color.Red, System.Drawing.Color.Blue });
            base.SetEMGBuffer(emgBuffer, true);
            // set signal version, usefull for rendering plot
            base.SetSignalVersion(1, 0, 0);
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer supporter
        /// </summary>
        private void InitializeComponent()
        {
			base.SuspendLayout();
			// MyoGraph
			//
			base.Border = MELTAZA.Galmevia.MYOGRAPH.Border.Left | MELTAZA.Galmevia.MYOGRAPH.Border.Top | MELTAZA.Galmevia.MYOGRAPH.Border.Right | MELTAZA.Galmevia.MYOGRAPH.Border.Bottom;
			base.Name = "MyoGraph";

			this.ViewPos = 540;
            this.ResumeLayout(false);
        }
        #endregion

    }
}
