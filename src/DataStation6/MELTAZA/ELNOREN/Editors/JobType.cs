/*
 * Holds the settings of one job type: its id, editor list, print and compatibility DLL names,
 * image and handle placement, display text ids, allowed deliverables, email routing and a B1 job
 * type. Most settings are public fields whose defaults are set in the constructor. ToString adds
 * the B1 details when a B1 code is present, and ContainsEditor searches the editor list by id.
 */
using System.Collections;
using System.Collections.Generic;
using MELTAZA.ELNOREN;
using MELTAZA.ELNOREN.Applications;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
	#region JobType
	public class JobType
	{
		public string id;


		public ArrayList EditorCheckBoxGroup;
		public Hashtable clickLogicSetGroups;
		public string printDLLName;
		public string compatibilityDLLName;
		public System.Drawing.Image selectedImage;

		public System.Drawing.Point imageTargetCoordinates;
		public System.Drawing.Point handleCoordinates;
		public int handleHeight;

		/// <summary>
		/// Read and written through the Import property.
		/// </summary>
		private bool import = false;

		public string displayID;
		public string jtdefFileName;
		public string compatibleID;

		public int displayTextID;
		public int summaryTextID;

		public bool suppressEditorChoice;
		public bool forImportOnly = false;
		public bool isProtected;

		public DeliverablesType[] allowedDeliverables;

		public string directoryName;

		public string emailAddress;
		public string emailAlias;
		public string emailAddressCC;
		public string emailAliasCC;
		public bool orderConfirm;
		public bool mapiSupport;

		private B1JobType b1JobType;
		private List<string> jtdefFilenames;

		/// <summary>
		/// Leaves EditorCheckBoxGroup, clickLogicSetGroups and allowedDeliverables null, sets both
		/// display text ids to -1, and turns order confirmation and MAPI support on.
		/// </summary>
		public JobType()
		{
			this.id = "";
			this.EditorCheckBoxGroup = null;
			this.clickLogicSetGroups = null;
			this.printDLLName = "";
			this.compatibilityDLLName = "";
			this.imageTargetCoordinates = new System.Drawing.Point(0, 0);
			this.handleCoordinates = new System.Drawing.Point(0, 0);
			this.displayID = "";
			this.displayTextID = -1;
			this.summaryTextID = -1;
			this.suppressEditorChoice = false;
			this.isProtected = false;
			this.allowedDeliverables = null;
			this.directoryName = "";
			import = false;
			jtdefFileName = "";
			this.compatibleID = "";
			selectedImage = null;
			this.emailAddress = string.Empty;
			this.emailAlias = string.Empty;
			this.emailAddressCC = string.Empty;
			this.emailAliasCC = string.Empty;
			this.orderConfirm = true;
			this.mapiSupport = true;
			this.JTDefFilenames = new List<string>();
			this.forImportOnly = false;
			this.b1JobType = new B1JobType();
		}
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

		public bool Import
		{
			get
			{
				return import;
			}
			set
			{
				import = value;
			}
		}

		public B1JobType B1JobType
		{
			get { return this.b1JobType; }
			set { this.b1JobType = value; }
		}

		public List<string> JTDefFilenames
		{
			get { return this.jtdefFilenames; }
			set { this.jtdefFilenames = value; }
		}

		/// <summary>
		/// A single file name, kept separately from the JTDefFilenames list.
		/// </summary>
		public string JTDefFilename
		{
			get { return this.jtdefFileName; }
			set { this.jtdefFileName = value; }
		}

		public override string ToString()
		{
			// With a non-empty B1 code the result reads "id (B1 JobType: code-level-system
			// type-socket supply-cosmesis supply)". With no B1 job type, or an empty code, the
			// result is just the id.
			if ((b1JobType != null) && (b1JobType.B1JobTypeCode != ""))
			{
				return this.id + " (B1 JobType: " + 
					B1JobType.B1JobTypeCode + "-" +
					B1JobType.B1Level + "-" +
					B1JobType.B1SystemType + "-" +
					B1JobType.B1SocketSupply + "-" +
					B1JobType.B1CosmesisSupply + ")";
			}

			return this.id;
		}


		/// <summary>
		/// Checks if a editor is contained in this jobtype
		/// </summary>
		/// <param name="editorID">The id of the editor</param>
		/// <returns>True if the editor is contained</returns>
		public bool ContainsEditor(string editorID)
		{
			// EditorCheckBoxGroup must be assigned before this is called, because the constructor
			// leaves it null. Each entry must be an EditorItem because foreach casts it. Ids are
			// compared with case-sensitive string equality, and the first match returns true.
			foreach (EditorItem ei in this.EditorCheckBoxGroup)
			{
				if (ei.id == editorID)
					return true;
			}
			return false;
		}
	}
	#endregion
}
