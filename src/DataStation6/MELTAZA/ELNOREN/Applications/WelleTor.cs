/*
 * Holds three data classes: editor details, an editor item with check, visible and enabled state
 * plus requirement lists, and an image record that builds SQL Server commands for the Images
 * table. Images keeps the picture as a byte array and converts it to and from a Bitmap on demand.
 * It uses -1 in ImageID and OwnerID to mean unset, and the Build methods test these with >= 0 to
 * choose key columns and filters. The Build methods only create SqlCommand objects with parameters
 * and no connection, so the caller must attach a connection and execute them.
 */
using System;
using System.Data.OleDb;

using System.Data;
using SqlClient = System.Data.SqlClient;

namespace MELTAZA.ELNOREN.Applications
{
	#region EditorDetails
	public class EditorDetails
	{
		public string id;
		public int	tabPosition;
		public bool indicatorOnly;
		public string dllName;
		public string editorName;
		public string displayID;
		public int displayTextID;
		public string version;
		public Guid guid;
		public string specialisation;
		private string eddefFilename;

		/// <summary>
		/// -1 marks tabPosition and displayTextID as unset. Version, specialisation and the eddef
		/// file name start empty, the other strings start null, and guid starts as Guid.Empty.
		/// </summary>
		public EditorDetails()
		{
			id = null;
			indicatorOnly = false;
			dllName = null;
			editorName = null;
			tabPosition = -1;
			displayID = null;
			displayTextID = -1;
			version = "";
			guid = Guid.Empty;
			specialisation = "";
			eddefFilename = string.Empty;
		}
		/// <summary>
		/// Reads and writes the public id field, so ID and id always hold the same value.
		/// </summary>
		public string ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}
		public string EddefFilename
		{
			get { return this.eddefFilename; }
			set { this.eddefFilename = value; }
		}
	}
	#endregion


	#region EditorItem
	public class EditorItem
	{
		private EditorDetails editorDetails;
		public bool forceCheckType;
		public int indentLevel;

		public string id;
		public string version;

		public int tabPosition;

		public bool checkedByDefault;
		public bool visibleByDefault;
		public bool enabledByDefault;

		public MELTAZA.ELNOREN.Editors.JobTypeOptionGroup group;

		private bool check;
		private bool visible;
		private bool enabled;

		private System.Collections.ArrayList requirementsForCheck;
		private System.Collections.ArrayList requirementsForVisible;
		private System.Collections.ArrayList requirementsForEnablement;
		
		public EditorDetails EditorDetails
		{
			get { return this.editorDetails; }
			set { this.editorDetails = value; }
		}

		/// <summary>
		/// Current state starts equal to the defaults: unchecked, enabled and visible, with tab
		/// position -1 and no indent. The three requirement lists start empty rather than null, so
		/// callers can add to them at once.
		/// </summary>
		public EditorItem()
		{
			this.id = "";
			this.tabPosition = -1;
			this.checkedByDefault = false;
			this.enabledByDefault = true;
			this.visibleByDefault = true;
			this.check = false;
			this.enabled = true;
			this.visible = true;
			this.version = "";
			this.forceCheckType = false;
			this.indentLevel = 0;
			this.requirementsForEnablement = new System.Collections.ArrayList();
			this.requirementsForVisible = new System.Collections.ArrayList();
			this.requirementsForCheck = new System.Collections.ArrayList();
		}
		public bool Checked
		{
			get { return this.check; }
			set { this.check = value; }
		}
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}
		public bool Visible
		{
			get { return this.visible; }
			set { this.visible = value; }
		}

		/// <summary>
		/// Each setter replaces the whole list, so assigning null here discards the empty list made
		/// by the constructor.
		/// </summary>
		public System.Collections.ArrayList RequirementsForCheck
		{
			get { return this.requirementsForCheck; }
			set { this.requirementsForCheck = value; }
		}
		public System.Collections.ArrayList RequirementsForVisible
		{
			get { return this.requirementsForVisible; }
			set { this.requirementsForVisible = value; }
		}
		public System.Collections.ArrayList RequirementsForEnablement
		{
			get { return this.requirementsForEnablement; }
			set { this.requirementsForEnablement = value; }
		}
	}
	#endregion


	#region Images
	public class Images : IImages, IDisposable
	{
		#region properties
		private byte[] image;
		private string fileName;
		private bool disposed;
		private ImageStatus status;
		private int imageID;
		private int ownerID;
		private string owner;
		private string name;
		#endregion


		#region constructors
		/// <summary>
		/// -1 in ownerID and imageID means unset, which the Build methods test with &gt;= 0.
		/// fileName and image stay null until they are set.
		/// </summary>
		public Images()
		{
			this.disposed = false;
			this.status = ImageStatus.unknwon;
			this.ownerID = -1;
			this.imageID = -1;
			this.owner = string.Empty;
			this.name = string.Empty;
		}
		#endregion


		#region properties
		public string OriginalFilename
		{
			get { return this.fileName; }
			set { this.fileName = value; }
		}
		public string Owner
		{
			get { return this.owner; }
			set
			{
				this.owner = value;
				// Values longer than 50 characters are cut so they fit the 50-character @Owner
				// parameter used by the delete and update commands.
				if (this.owner.Length > 50)
				{
					this.owner = this.owner.Substring(0, 49);
				}
			}
		}
        
		public string Name
		{
			get { return this.name; }
			set
			{
				// Trims both before and after cutting, so surrounding spaces do not count toward
				// the limit and any trailing space left by the cut is removed. For example, "
				// Front view  " is stored as "Front view".
				string s = value.Trim();
				if (s.Length > 50)
				{
					s = s.Substring(0, 49);
				}
				this.name = s.Trim();
			}
		}
		public int ImageID
		{
			get { return this.imageID; }
			set { this.imageID = value; }
		}

		public ImageStatus Status
		{
			get { return this.status; }
			set { this.status = value; }
		}
		/// <summary>
		/// Each get decodes the stored bytes into a new Bitmap. Each set encodes the bitmap as BMP
		/// bytes, so a PNG or JPEG source is stored in BMP form.
		/// </summary>
		public System.Drawing.Bitmap ImageBmp
		{
			get { return GetBitmap(this.image); }
			set { this.image = GetPhoto(value); }
		}
		public int OwnerID
		{
			get { return this.ownerID; }
			set { this.ownerID = value; }
		}
		public object ImageByte
		{
			get { return this.image; }
			set
			{
				// Only array values are taken. Any other object, including null, leaves the
				// current image unchanged.
				if (value is Array)
				{
					this.image = (byte[])value;
				}
			}
		}
		#endregion


		#region private methods
		private static System.Drawing.Bitmap GetBitmap(byte[] photo)
		{
			// The bytes must hold an image format that Bitmap can read, such as the BMP bytes
			// written by GetPhoto.
			System.IO.MemoryStream m = new System.IO.MemoryStream(photo);
			return new System.Drawing.Bitmap(m);
		}
		private static byte[] GetPhoto(System.Drawing.Bitmap bmp)
		{
			byte[] photo = null;
			System.IO.MemoryStream m = new System.IO.MemoryStream();
			bmp.Save(m, System.Drawing.Imaging.ImageFormat.Bmp);
			photo = m.ToArray();
			return photo;
		}
		#endregion


		#region public methods


		/// <summary>
		/// Prefers the name, then the original file name, and falls back to the type name from
		/// object.ToString when both are empty.
		/// </summary>
		public override string ToString()
		{
			string s = base.ToString();
			if (this.name.Length > 0)
			{
				s = this.name;
			}
			else if ((this.fileName != null) && (this.fileName.Length > 0))
			{
				s = this.fileName;
			}
			return s;
		}


		public SqlClient.SqlCommand BuildDeleteCmd()
		{
			SqlClient.SqlParameter prm = null;
			SqlClient.SqlCommand sqlCmd = null;

			// An ImageID of 0 or more deletes that single row. Otherwise the row is matched by
			// owner, name and owner id; if any of those is unset, no command is built and null is
			// returned.
			if (this.imageID >= 0)
			{
				sqlCmd = new SqlClient.SqlCommand();
				sqlCmd.CommandText = "DELETE FROM Images WHERE ImageID=@ImageID";
				sqlCmd.CommandType = CommandType.Text;
				prm = sqlCmd.Parameters.Add("@ImageID", SqlDbType.Int);
				prm.Value = this.imageID;
			}
			else
			{
				if ((name.Length > 0) && (owner.Length > 0) && (this.ownerID >= 0))
				{
					sqlCmd = new SqlClient.SqlCommand();
					sqlCmd.CommandText = "DELETE FROM Images WHERE Owner=@Owner AND Name=@Name AND OwnerID=@OwnerID";
					sqlCmd.CommandType = CommandType.Text;
					prm = sqlCmd.Parameters.Add("@Owner", SqlDbType.NVarChar, 50);
					prm.Value = this.owner;
					prm = sqlCmd.Parameters.Add("@Name", SqlDbType.NVarChar, 50);
					prm.Value = this.name;
					prm = sqlCmd.Parameters.Add("@OwnerID", SqlDbType.Int);
					prm.Value = this.ownerID;
				}
			}

			return sqlCmd;
		}
		public SqlClient.SqlCommand BuildInsertCmd()
		{
			SqlClient.SqlParameter prm = null;
			SqlClient.SqlCommand sqlCmd = null;

			// No command is built without image bytes, so callers must check for null. ImageID is
			// not sent, and the other four columns come from the current fields.
			if (this.image != null)
			{
				sqlCmd = new SqlClient.SqlCommand();
				sqlCmd.CommandType = CommandType.Text;
				sqlCmd.CommandText = "Insert into Images (Owner, Image, Name, OwnerID) values (@Owner, @Image, @Name, @OwnerID)";
				prm = sqlCmd.Parameters.Add("@Owner", SqlDbType.NChar);
				prm.Value = this.owner;
				// The @Image parameter size is set to the byte count of the stored image.
				prm = sqlCmd.Parameters.Add("@Image", SqlDbType.Image, this.image.Length);
				prm.Value = this.image;
				prm = sqlCmd.Parameters.Add("@Name", SqlDbType.NChar);
				prm.Value = this.name;
				prm = sqlCmd.Parameters.Add("@OwnerID", SqlDbType.Int);
				prm.Value = this.ownerID;
			}
			return sqlCmd;
		}
		public SqlClient.SqlCommand BuildSelectCmd()
		{
			SqlClient.SqlParameter prm = null;
			SqlClient.SqlCommand sqlCmd = new SqlClient.SqlCommand();
			sqlCmd.CommandText = "SELECT * FROM Images";
			sqlCmd.CommandType = CommandType.Text;

			// Each set field adds one parameter, and the loop below turns those parameters into
			// the WHERE clause in the order they were added.
			if (this.imageID >= 0)
			{
				prm = sqlCmd.Parameters.Add("@ImageID", SqlDbType.Int);
				prm.Value = this.imageID;
			}
			if (this.owner.Length > 0)
			{
				prm = sqlCmd.Parameters.Add("@Owner", SqlDbType.NVarChar);
				prm.Value = this.owner;
			}
			if (this.name.Length > 0)
			{
				prm = sqlCmd.Parameters.Add("@Name", SqlDbType.NVarChar);
				prm.Value = this.name;
			}
			if (this.ownerID >= 0)
			{
				prm = sqlCmd.Parameters.Add("@OwnerID", SqlDbType.Int);
				prm.Value = this.ownerID;
			}

			// The column name is the parameter name with @ removed. For example, ImageID -1, Owner
			// "Job", an empty name and OwnerID 7 give "SELECT * FROM Images WHERE Owner=@Owner AND
			// OwnerID=@OwnerID". With no field set there is no WHERE clause and every row is
			// selected.
			if (sqlCmd.Parameters.Count > 0)
			{
				sqlCmd.CommandText += " WHERE ";
				for (int i = 0; i < sqlCmd.Parameters.Count; i++)
				{
					prm = (SqlClient.SqlParameter)sqlCmd.Parameters[i];
					string paramName = prm.ParameterName.Replace("@", string.Empty);
					if (i == 0)
					{
						sqlCmd.CommandText += (paramName + "=" + prm.ParameterName);
					}
					else
					{
						sqlCmd.CommandText += (" AND " + paramName + "=" + prm.ParameterName);
					}
				}
			}

			return sqlCmd;
		}
		/// <summary>
		/// Always builds the command and keys it on ImageID, so it only changes a row whose id
		/// matches ImageID. A null image is sent as DBNull, which writes NULL into the Image
		/// column. SqlClient binds parameters by name, so their order here does not need to match
		/// the command text.
		/// </summary>
		public SqlClient.SqlCommand BuildUpdateCmd()
		{
			SqlClient.SqlParameter prm = null;
			SqlClient.SqlCommand sqlCmd = new SqlClient.SqlCommand();
			sqlCmd.CommandType = CommandType.Text;
			sqlCmd.CommandText = "UPDATE Images SET Owner=@Owner, Image=@Image, Name=@Name, OwnerID=@OwnerID ";
			sqlCmd.CommandText += "WHERE ImageID=@ImageID";
			prm = sqlCmd.Parameters.Add("@Owner", SqlDbType.NVarChar, 50);
			prm.Value = this.owner;
			prm = sqlCmd.Parameters.Add("@Image", SqlDbType.Image);
			prm.Value = (this.image != null) ? (object)this.image : DBNull.Value;
			prm = sqlCmd.Parameters.Add("@Name", SqlDbType.NVarChar, 50);
			prm.Value = this.name;
			prm = sqlCmd.Parameters.Add("@ImageID", SqlDbType.Int);
			prm.Value = this.imageID;
			prm = sqlCmd.Parameters.Add("@OwnerID", SqlDbType.Int);
			prm.Value = this.ownerID;
			return sqlCmd;
		}
		/// <summary>
		/// Only records that Dispose was called; no resources are released.
		/// </summary>
		public void Dispose()
		{
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}
		#endregion
	}
	#endregion
}
