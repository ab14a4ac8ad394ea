/*
 * Data holders for the job type manager layout. JobTypeManagerTab keeps an id, a display text id
 * and an ArrayList named Sections. JobTypeManagerSection keeps an id, an ArrayList named JobTypes,
 * an image with an offset, and a display text id. Both lists are untyped, so callers decide what
 * they hold and must cast entries when reading.
 */
using System.Collections;
using System.Drawing;

namespace MELTAZA.ELNOREN.Editors
{
	#region JobTypeManagerSection
	/// <summary>
	/// Summary description for JobTypeManagerSection.
	/// </summary>
	public class JobTypeManagerSection
	{
		private string id;
		private Image image;
		private ArrayList jobTypes;
		private Point imageOffset;
		private int displayTextID;

		/// <summary>
		/// Chains to the main constructor with an empty id and no image.
		/// </summary>
		public JobTypeManagerSection() : this("", null)
		{
		}

		/// <summary>
		/// Starts with an empty job type list and display text id -1; imageOffset keeps the default
		/// Point of (0, 0).
		/// </summary>
		public JobTypeManagerSection(string id, Image image)
		{
			this.id = id;
			this.jobTypes = new ArrayList();
			this.displayTextID = -1;
			this.image = image;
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

		public ArrayList JobTypes
		{
			get
			{
				return this.jobTypes;
			}
			set
			{
				this.jobTypes = value;
			}
		}

		public Image Image
		{
			get { return this.image; }
			set { this.image = value; }
		}
		public Point ImageOffset
		{
			get { return this.imageOffset; }
			set { this.imageOffset = value; }
		}
		public int DisplayTextID
		{
			get { return this.displayTextID; }
			set { this.displayTextID = value; }
		}
	}
	#endregion


	#region JobTypeManagerTab
	/// <summary>
	/// Summary description for JobTypeManagerTab.
	/// </summary>
	public class JobTypeManagerTab
	{
		private string id;
		private ArrayList sections;
		private int displayTextID;

		public JobTypeManagerTab() : this("")
		{
		}

		/// <summary>
		/// Starts with an empty section list and display text id -1.
		/// </summary>
		public JobTypeManagerTab(string id)
		{
			this.id = id;
			this.sections = new ArrayList();
			this.displayTextID = -1;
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

		public ArrayList Sections
		{
			get
			{
				return this.sections;
			}
			set
			{
				this.sections = value;
			}
		}
		public int DisplayTextID
		{
			get { return this.displayTextID; }
			set { this.displayTextID = value; }
		}

	}
	#endregion
}
