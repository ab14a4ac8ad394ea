/*
 * Holds a device's identity record and converts it to and from a fixed-width binary layout.
 * Serialize writes, and Deserialize reads, these fields in order: the structure version byte,
 * two-byte program and hardware versions, and the bootstrap byte. Next come NUL-padded ASCII
 * vendor, class, device, programmer, serial and password fields, then the BSL command byte.
 * Deserialize stops early and sets Error when the version byte is newer than STRUCTURE_VERSION;
 * with all set, it also reads two interrupt tables. The DeviceInformation property copies the
 * identity fields to and from a DeviceInformation object.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using MELTAZA.PETS.VelnoRo;

namespace MELTAZA.Galmevia.MelriRex
{
    public class PNPDeviceInfo
	{
		#region Inner class 

		/// <summary>
		/// One interrupt table image: 30 vector bytes followed by a 2-byte reset vector, matching
		/// the 32 of INTERRUPTTABLESIZE.
		/// </summary>
		public class InterruptTable
		{
			public const int VECTORTABLESIZE = 30;

			private byte[]	Vectors_;
			private ushort	ResetVector_;

			public byte[] Vectors   
			{
				set 
				{ 
					Vectors_ = value; 
				}
				get 
				{ 
					return Vectors_; 
				}
			}

			public ushort ResetVector
			{
				set
				{
					ResetVector_ = value;
				}
				get
				{
					return ResetVector_;
				}
			}

			public void Deserialize(BinaryReader reader)
			{
				Vectors_ =  reader.ReadBytes(VECTORTABLESIZE);
				ResetVector_ = reader.ReadUInt16();
			}

	
		}

		#endregion

		#region fields

		/// <summary>
		/// Stays null until Deserialize runs with all set; the one-argument Deserialize leaves it
		/// unchanged.
		/// </summary>
		private InterruptTable[] InterruptTables_;
		private byte             BootStrapVersion_;
		private byte             BslCommand_;
		private PNPError         Error_;

		public  const int        STRUCTURE_VERSION      = 3;
		public  const int        PASSWORD_LENGTH        = 10;
		public  const int        VENDOR_LENGTH          = 10;
		public  const int        CLASSID_LENGTH         = 10;
		public  const int        DEVICEID_LENGTH        = 10;
		public  const int        PROGRAMMER_LENGTH      = 10;
		public  const int        SERIAL_LENGTH          = 15;
        public const int STRUCTURESIZE = 88;
		public  const int        INTERRUPTTABLESIZE     = 32;
		
		/// <summary>
		/// Written by Serialize; Deserialize only compares the incoming version byte and does not
		/// store it here.
		/// </summary>
		private byte             StructureVersion_; 
		private string           PassWord_;
		private string           vendorID               = null;
		private string           deviceID               = null;
		private string           deviceClassID          = null;
		private System.Version   progVersion            = new System.Version();
		private System.Version   hardwareVersion        = new System.Version(); 
		private string           programmer             = null;
		private string           serial                 = null;

		#endregion

		public PNPError Error
		{
			set { Error_ = value;}
			get { return Error_; }
		}

		public InterruptTable[] InterruptTables    
		{
			get 
			{ 
				return InterruptTables_; 
			}
		}

		public byte StructureVersion
		{
			set { StructureVersion_ = value; }
			get { return StructureVersion_;  }
		}

		public string PassWord
		{
			set { PassWord_ = value;         }
			get { return PassWord_;          }
		}

		public byte BslCommand
		{
			set 
			{ 
				BslCommand_ = value; 
			}
			
			get 
			{ 
				return BslCommand_; 
			}
		}


		public string VendorID
		{
			get
			{
				return vendorID;
			}
		}

		public string DeviceID
		{
			get
			{
				return deviceID;
			}
		}

		public string DeviceClassID
		{
			get
			{
				return deviceClassID;
			}
		}

        public System.Version ProgVersion
        {
            set
            {
                progVersion = value;
            }
            get
            {
                return progVersion;
            }
        }

        public System.Version HardwareVersion
		{
			get
			{
				return hardwareVersion;
			}
		}

		public string Programmer
		{
			get
			{
				return programmer;
			}
		}

		public string Serial
		{
			get
			{
				return serial;
			}
		}
  
		public byte BootStrapVersion
		{
			set 
			{ 
				BootStrapVersion_ = value; 
			}

			get 
			{ 
				return BootStrapVersion_; 
			}
		}


		//===========================================================

		public DeviceInformation DeviceInformation
		{
			get
			{
				// Builds a new object on each get, so changing the returned object does not change
				// this instance.
				return new DeviceInformation()
                           {
                               DeviceClassID =DeviceClassID,
                               DeviceID = DeviceID,
                               VendorID = VendorID,
                               Programmer = Programmer,
                               SerialNumber = Serial,
                               HardwareVersion = HardwareVersion,
                               SoftwareVersion = ProgVersion
                           };
			}
			
			set
			{
				// The setter takes every identity field except HardwareVersion, which keeps its
				// current value.
				deviceClassID  = value.DeviceClassID;
				deviceID       = value.DeviceID;
				vendorID       = value.VendorID;
				programmer     = value.Programmer;			
                serial         = value.SerialNumber;			
				ProgVersion    = value.SoftwareVersion;
			}
		}

                       

		//===========================================================
		private void removeZero(ref string s)
		{
			int i;

			// Cuts at the first NUL, not only trailing ones: "AB\0\0" becomes "AB", and "AB\0C"
			// also becomes "AB".
			i = s.IndexOf('\0');
			if ( i == -1 )
				return;

			s = s.Remove(i, s.Length - i);
		}
		
		public void Serialize(MemoryStream stream)
		{
			// Writes from the stream's current position, unlike Deserialize, which rewinds to 0;
			// the interrupt tables are never written.
			BinaryWriter writer = new BinaryWriter(stream);

			// Field order and widths must match Deserialize: 1+2+2+1 header bytes, then
			// 10+10+10+10+15+10 string bytes and the BSL byte, 72 bytes in all.
			writer.Write((byte)StructureVersion_);	
			writerVersionFloat(writer, progVersion);		
			writerVersionFloat(writer, hardwareVersion);		
			writer.Write((byte)BootStrapVersion_);			
			writeString(writer, vendorID, PNPDeviceInfo.VENDOR_LENGTH);
			writeString(writer, deviceClassID, PNPDeviceInfo.VENDOR_LENGTH);		    
			writeString(writer, deviceID, PNPDeviceInfo.DEVICEID_LENGTH);		   
			writeString(writer, programmer, PNPDeviceInfo.PROGRAMMER_LENGTH);		        
			writeString(writer, serial, PNPDeviceInfo.SERIAL_LENGTH);		        
			writeString(writer, PassWord_, PNPDeviceInfo.PASSWORD_LENGTH);	
			writer.Write((byte)BslCommand_);		
		}

		private void writerVersionFloat(BinaryWriter writer, System.Version v)
		{
			// Only Major and Minor are stored, one byte each, and Build and Revision are dropped,
			// so 2.5.1 is written as 2 and 5 and reads back as 2.5.
			writer.Write((byte)v.Major);
			writer.Write((byte)v.Minor);
		}

		private void writeString(BinaryWriter writer, string s, int len)
		{			
			// Writes s.Length bytes and pads up to len; a string longer than len is not cut and
			// shifts every later field, and a null string is written as padding only.
			if (s == null)
				s = string.Empty;
			// ASCII encoding gives one byte per char, so s.Length is also the byte count; chars
			// outside ASCII are written as '?'.
			writer.Write(Encoding.ASCII.GetBytes(s), 0, s.Length);
			for (int i = s.Length; i < len; ++i)
				 writer.Write((byte) 0);
		}
		//===========================================================

		public void Deserialize(MemoryStream stream)
		{	
			this.Deserialize(stream, false);
		}

		//===========================================================
		public void Deserialize(MemoryStream stream, bool all)
		{	
			BinaryReader reader = new BinaryReader(stream);
			reader.BaseStream.Position = 0;

			// A version byte above 3 returns before any field is read, leaving earlier values in
			// place; versions up to 3 are all read with the same layout.
			if (reader.ReadByte() > STRUCTURE_VERSION)
			{
				Error_ = PNPError.DeviceToNew;
				return;
			}
												
			// C# evaluates arguments left to right, so the first byte read is Major and the second
			// Minor.
			progVersion      = new System.Version(reader.ReadByte(), reader.ReadByte());
			hardwareVersion  = new System.Version(reader.ReadByte(), reader.ReadByte());
			BootStrapVersion_= reader.ReadByte();			
			vendorID         = Encoding.ASCII.GetString(reader.ReadBytes(VENDOR_LENGTH));
			removeZero(ref vendorID);
			deviceClassID    = Encoding.ASCII.GetString(reader.ReadBytes(CLASSID_LENGTH));
			removeZero(ref deviceClassID);
			deviceID         = Encoding.ASCII.GetString(reader.ReadBytes(DEVICEID_LENGTH));
			removeZero(ref deviceID);
			programmer       = Encoding.ASCII.GetString(reader.ReadBytes(PROGRAMMER_LENGTH));
			removeZero(ref programmer);
			serial           = Encoding.ASCII.GetString(reader.ReadBytes(SERIAL_LENGTH));
			removeZero(ref serial);					
			// The password uses Trim, which strips NULs only at both ends, so "AB\0C\0\0" keeps
			// its inner NUL as "AB\0C"; the other strings are cut at the first NUL.
			byte[] pw        = reader.ReadBytes(PASSWORD_LENGTH);
			PassWord_        = Encoding.ASCII.GetString(pw);
            PassWord_ = PassWord_.Trim(new char[] { '\0' });
            
			BslCommand_      = reader.ReadByte();

			if (all)
			{
				// The two tables are read back to back, 64 bytes directly after the BSL command
				// byte.
				InterruptTables_ = new InterruptTable[2];
				
				InterruptTables_[0] = new InterruptTable();
				InterruptTables_[1] = new InterruptTable();

				InterruptTables_[0].Deserialize(reader);				
				InterruptTables_[1].Deserialize(reader);				

			}
		
		}
    }
}
