/*
 * Implements a base editor tab that sends EMG data and draw requests to whichever tab was
 * activated last, through the static field m_curTab. Every instance shares the static state: the
 * current tab, the communication tab, the icon list, the translation object, the dump flag and the
 * write and read indices. When a tab becomes active it stores itself as current. SetEMGData feeds
 * data to that tab's graph control, and OnDrawEMGData draws the count held in _iReadIndex and then
 * sets it back to zero. StartStopChanged passes a start or stop to the communication tab, resets
 * the read index and then calls the DumpStartStop hook.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MELTAZA.Galmevia.GARMENIX;
using MELTAZA.Galmevia.DK;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.ARCHIVE.SAVE;

namespace MELTAZA.ELNOREN.BaseEditor
{
	public class BaseTab : MyEditor
	{
		private IContainer components;
		/// <summary>
		/// Shared by every BaseTab, so DrawMyoData, SetEMGData and DrawEMGData act on the last tab
		/// made active, whichever instance makes the call.
		/// </summary>
		private static BaseTab m_curTab=null;

		protected static BaseTab CommunicationTab=null;
		protected byte TabCounter=0;
		public int m_nTabCode;
		private static Translation APSlanguage;
		protected static ImageList imageListEMGIcon;
		protected static string GARMENIX_EMGBUFFER_ID="signalbuf";
		protected static string GARMENIX_EMG_PROP_ID="EMG-PROP";
		protected static string REPORTNAME="MyoSignalReport";
		protected static string GARMENIX_ARCHIVE_CLASS="MY-PROJECT-EMG-SIGNAL";
		protected static string GARMENIX_EDITOR_ID="GARMENIX-EDITOR";
		protected static string GARMENIX_ARCHIVE_VERSION="V1.0";
		/// <summary>
		/// One 2048-byte buffer shared by all tabs.
		/// </summary>
		protected static byte[] _WriteBuffer=new byte[2048];
		protected static int DumpedVelocityNaddelValue=0;
		public static OBComModul comPort=null;
		private static bool _dump=false;
		protected static int _iWriteIndex=0;
		protected static int _iReadIndex=0;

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
		}

		/// <summary>
		/// Starts unsignaled; in manual-reset mode it stays signaled until Reset is called.
		/// </summary>
		protected EventWaitHandle _waitEvent=new System.Threading.EventWaitHandle(false,EventResetMode.ManualReset);

		public BaseTab()
		{
			// Runs inside the base constructor, before the derived constructor body, so an
			// override sees derived fields only at their initializer values.
			SetID();
			TabCounter ++;				
			this.AutoScaleMode=AutoScaleMode.None;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This is a static setting, so it switches off the cross-thread check for every
			// control in the process.
			Control.CheckForIllegalCrossThreadCalls=false;
			this.HandleDestroyed+=new EventHandler(BaseTab_HandleDestroyed);
			AutoScaleMode=AutoScaleMode.None;
			this.SizeChanged+=new EventHandler(BaseTab_SizeChanged);
			// Only the first instance whose GetResource returns a resource builds the list; later
			// tabs reuse it.
			if(imageListEMGIcon==null)
			{
				ComponentResourceManager res=GetResource();
				if(res!=null)
				{
					imageListEMGIcon=new System.Windows.Forms.ImageList();
					imageListEMGIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(res.GetObject("imageListEMGIcon.ImageStream")));
					imageListEMGIcon.TransparentColor = System.Drawing.Color.Transparent;
					imageListEMGIcon.Images.SetKeyName(0, "4CH.bmp");
					imageListEMGIcon.Images.SetKeyName(1, "Kokontraktion.bmp");
					imageListEMGIcon.Images.SetKeyName(2, "CocoLang.bmp");
					imageListEMGIcon.Images.SetKeyName(3, "Impuls blau.bmp");
					imageListEMGIcon.Images.SetKeyName(4, "Impuls rot.bmp");
					imageListEMGIcon.Images.SetKeyName(5, "Langes Auf.bmp");
					imageListEMGIcon.Images.SetKeyName(6, "Timeout2.bmp");
				}
			}
		}

		/// <summary>
		/// The base returns null, so the icon list stays null until a subclass supplies a resource.
		/// </summary>
		protected virtual ComponentResourceManager GetResource()
		{
			// alle tabs benutzen die gleiche ressource.
			return null;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Registered in OnLoad because Handle exists by that point.
			SetWindowEvent(Handle,CWnd.RegisterWindowMessage("MELTAZA.Galmevia.GARMENIX.OBComModule"));
			base.OnLoad (e);
		}

		public BaseTab CurTab
		{
			get
			{
				return m_curTab;
			}
			set
			{
				if(value!=m_curTab)
				{
					m_curTab=value;
				}
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
		}

		private void BaseTab_SizeChanged(object sender, EventArgs e)
		{
			SizeCounter=0;
		}
        		
		protected virtual void SetID()
		{
			//nop
		}

		protected string FindLocation(string strPath,string FileName)
		{
			int n=strPath.Length;
			return null;
		}

		/// <summary>
		/// Returns val unchanged when to is null or has the same type; otherwise it parses val's
		/// text into to's type. On a parse failure, a null val or an unsupported type it returns to
		/// itself. For example, ConverTo("12", 0) gives 12 and ConverTo("x", 0) gives 0.
		/// </summary>
		public object ConverTo(object val,object to)
		{
			try
			{
				if(to==null)
				{
					return val;
				}
				if(val.GetType()==to.GetType())
				{
					return val;
				}
				if(to is double)
				{
					return double.Parse(val.ToString());
				}
				else if(to is long)
				{
					return long.Parse(val.ToString());
				}
				else if(to is byte)
				{
					return byte.Parse(val.ToString());
				}
				else if(to is short)
				{
					return short.Parse(val.ToString());
				}
				else if(to is int)
				{
					return int.Parse(val.ToString());
				}
				else if(to is long)
				{
					return long.Parse(val.ToString());
				}
			}
			catch(Exception)
			{
			}
			return to;
		}

		public override void BecomeInactive(string newActiveTabName)
		{
			// Leaving a tab clears the dump flag and throws away the pending read count.
			_DumpStart=false;
			base.BecomeInactive (newActiveTabName);
		}

		private void BaseTab_HandleDestroyed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Returns false when no tab is current.
		/// </summary>
		protected bool DrawMyoData(int n)
		{
			if(CurTab!=null)
			{
				CurTab.OnDrawInfo();
				return CurTab.DrawEMGData(n);
			}
			return false;
		}

		protected void SetEMGData(byte[] data,int n)
		{
			if(CurTab!=null)
			{
				CurTab.SetEMGDataEx(data,n);
			}
		}

		/// <summary>
		/// Stores the first n bytes, then scans the same range from 0 to n.
		/// </summary>
		private void SetEMGDataEx(byte[] data,int n)
		{
			if(curGraphCtrl!=null)
			{
				curGraphCtrl.SetData(data,n);
				curGraphCtrl.ScanData(data,0,n);
			}
		}

		/// <summary>
		/// Unlike DrawMyoData, this returns true when no tab is current.
		/// </summary>
		protected bool DrawEMGData(int n)
		{
			if(CurTab!=null)
			{
				return CurTab.DrawEMGDataEx(n);
			}
			return true;
		}

		/// <summary>
		/// Returns false only when Draw fails; the icon is redrawn with -1 only after a successful
		/// draw.
		/// </summary>
		private bool DrawEMGDataEx(int n)
		{
			if(curGraphCtrl!=null)
			{
				if(curGraphCtrl.Draw(n))
				{
					curGraphCtrl.DrawIcon(-1);
					return true;
				}
				return false;
			}
			return true;
		}

		public virtual void SetConnectionAnimation(int eNewState)
		{
			
		}

		/// <summary>
		/// Write-only; it also sets _iReadIndex back to 0, so any pending draw count is dropped.
		/// </summary>
		protected bool _DumpStart
		{
			set
			{
				_dump=value;
				_iReadIndex=0;
			}
		}

		public override void BecomeActive(string fromTab)
		{
			CurTab=this;
			base.BecomeActive (fromTab);
		}

		/// <summary>
		/// Draws only when samples are pending, then clears the count so they are not drawn twice.
		/// </summary>
		protected void OnDrawEMGData()
		{
			if(_iReadIndex>0)
			{
				DrawMyoData(_iReadIndex);
				_iReadIndex=0;
			}
		}

		protected virtual void EnableControlsByConnectionstateChanged(bool value)
		{
		}

		protected virtual bool IsCustomizing
		{
			get
			{
				return false;
			}
		}

		protected virtual bool IsMyoTest
		{
			get
			{
				return false;
			}
		}

		protected virtual bool IsSetup
		{
			get
			{
				return false;
			}
		}

		protected virtual bool IsSelection
		{
			get
			{
				return false;
			}
		}

		protected virtual bool IsConnection
		{
			get
			{
				return false;
			}
		}

		protected virtual void OnDrawInfo()
		{
		}

		public override bool SetDataBlob(MELTAZA.ELNOREN.Data.IDataAccessible whichDataBlob)
		{
			return base.SetDataBlob (whichDataBlob);
		}

		public virtual bool Dump
		{
			set
			{
			}
		}

		private bool Start
		{
			set
			{
				// Without a communication tab, neither Dump nor SizeCounter is touched.
				if(CommunicationTab!=null)
				{
					CommunicationTab.Dump=value;
					SizeCounter=0;
				}
			}
		}

		protected virtual bool DumpStartStop
		{
			set
			{
			}
		}

		/// <summary>
		/// The order is: forward to the communication tab, reset local dump state, then call the
		/// subclass hook.
		/// </summary>
		protected void StartStopChanged(bool b)
		{
			Start=b;				
			_DumpStart=b;
			DumpStartStop=b;
		}

		private string TranslateItem(int key,string defVal)
		{
			if(APSlanguage!=null)
			{
				// key is a boxed int, the same type as k, so ConverTo returns it as it is.
				int k=0;k=(int)ConverTo(key,k);
				return APSlanguage.GetTranslation(k,defVal);
			}
			return defVal;
		}

		private string ar_Translate(object sender, object key)
		{
			// String keys are not translated; they come back with a "?" prefix.
			if( key is string )
			{
				// dann direkt zurückgeben
				return "?"+key.ToString();
			}
			int k = 0;
			// A key that cannot be converted gives 0, which is then looked up with the "?"+key
			// fallback.
			k=(int)ConverTo(key,k);
			return TranslateItem(k,"?"+key.ToString());
		}

		/// <summary>
		/// Unparsable input, a value outside 0 to 255 such as "300", or null makes this return
		/// defVal.
		/// </summary>
		protected byte Var2Byte(object val,byte defVal)
		{
			try
			{
				if(val is byte)
				{
					return (byte)val;
				}
				return byte.Parse(val.ToString());
			}
			catch(Exception)
			{
			}
			return defVal;
		}

		protected virtual void SetPrintValue( string key, object val )
		{
			MyDataBlob.SetPrintValue(key,val);
		}

		private void Saving(EMGDialog dlg)
		{
			dlg["vrs"]=1.0;
			dlg["type"]=MyDisplayName;
		}

		protected virtual void SetWindowEvent(IntPtr hWnd,uint nMessage)
		{
		}

		protected override void TranslateUI()
		{
			// The translation object is built once per process; later calls skip base.TranslateUI
			// as well.
			if(APSlanguage==null)
			{
				base.TranslateUI();
				APSlanguage=new Translation(Translator);
			}
		}

		public virtual int TabCode
		{
			get
			{
				return m_nTabCode;
			}
		}

		internal void StopDump()
		{
			StopDump(false);
		}

		/// <summary>
		/// This overload sets CurTab after the base call, while BecomeActive(string) sets it
		/// before.
		/// </summary>
		public override void BecomeActive()
		{
			base.BecomeActive();
			CurTab=this;
		}

		internal void BecomeActiveEx()
		{
			// Hidden tabs are ignored, so they never become current.
			if(!Visible){return;}
			BecomeActive();
		}
	}
}
