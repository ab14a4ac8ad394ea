/*
 * A control that lets the user choose a folder, shows its JPEG files as thumbnails in a list view,
 * and lets them place photos into a row of named slots by clicking or dragging. Initialize builds
 * one picture box, one backing panel and one caption label for each photo name. PopulateListView
 * lists the files and starts a background thread that draws each thumbnail and passes it to the UI
 * thread through fields guarded by a lock. A photo placed in a slot is loaded into obImager and
 * checked against cameraCalibration; if accepted it is resized into the slot and PhotoSelected is
 * raised. OnLayout sizes and places every child from the spacing and height-scale settings, and
 * all visible text is looked up through a map from text keys to numeric translation IDs.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Resources;

using MELTAZA.CI;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Summary description for OBPhotoSelector.
	/// </summary>
	public class OBPhotoSelector : UserControl
	{
		/// <summary>
		/// The constructor connects this to obImager. PictureBoxDisplayPhotoFromPath reads its
		/// camera type, minimum resolutions, focal lengths and digital zoom after a photo has been
		/// loaded into obImager.
		/// </summary>
		private CameraCalibration cameraCalibration = new CameraCalibration();

		/// <summary>
		/// Number of photo slots. Initialize replaces it with the length of photoNames, and
		/// OnLayout divides the control width by it.
		/// </summary>
		private int numberOfPictureBoxes = 2;

		/// <summary>
		/// obImager.FileFormat must equal one of these two values, or the photo is rejected as an
		/// unsupported format.
		/// </summary>
		private const int FILE_EXIF_JPEG = 98;
		private const int FILE_EXIF_JPEG_411 = 101;

		// public names of photos depend on the application
		public const string CoronalFotoName = "CoronalFoto";
		public const string SagittalFotoName = "SagittalFoto";
		
		/// <summary>
		/// Names of the two images that the constructor creates in obImager. The one that matches a
		/// slot's photo name is made Active before a photo is loaded.
		/// </summary>
		public const string CoronalOBImageName = "Coronal";
		public const string SagittalOBImageName = "Sagittal";

		/// <summary>
		/// Backing delegates for the custom add/remove accessors of the two public events.
		/// </summary>
		private PhotoHighlightedEventHandler photoHighlightedEventHandler;
		private PhotoSelectedEventHandler photoSelectedEventHandler;

		private System.ComponentModel.IContainer components;	// required by designer
		private OBImager obImager;
		
		// translation
		protected IZalmeZa translator;
		/// <summary>
		/// Maps each text key to a numeric translation ID. The keys come only from the public
		/// fields of OBPhotoSelectorText, so SetTranslationID cannot add new keys.
		/// </summary>
		private Hashtable translationMap = new Hashtable();

    private ListView listViewThumbnails;
    private ImageList imageListThumbnails;
    private System.Windows.Forms.ToolTip toolTipSelectFolder;
    /// <summary>
    /// Full paths listed by PopulateListView. Entry i matches list item i and image i in
    /// imageListThumbnails, and the worker thread writes its thumbnails at those same indices.
    /// </summary>
    private string[] jpgFileNames;
    /// <summary>
    /// Handoff slot between the thumbnail worker and the UI thread. The worker writes these fields
    /// under threadSafeThumbnailLock and then calls Invoke, and
    /// ImageListThumbnailsAddThreadSafeThumbnail reads them on the UI thread.
    /// </summary>
    private Image threadSafeThumbnail;
    private int threadSafeThumbnailIndex;
    /// <summary>
    /// Records which worker posted the current handoff, so an image from a worker that has since
    /// been replaced is ignored.
    /// </summary>
    private Thread threadSafeThumbnailOwner;
    private readonly object threadSafeThumbnailLock = new object();
    private delegate void ImageListThumbnailsAddThreadSafeThumbnailDelegate();
    private delegate void ListViewThumbnailsRefreshDelegate();
    /// <summary>
    /// The current thumbnail worker. PopulateListView replaces it with a new thread, and an older
    /// worker that finds it is no longer this thread stops at its next handoff.
    /// </summary>
    private Thread threadCreateThumbnails;
    /// <summary>
    /// SelectDirectory sets this to true and PopulateListView clears it; the worker checks it under
    /// the lock before each handoff.
    /// </summary>
    private bool killThreadCreateThumbnails;
    private int pictureBoxSideSpacing;
    private int pictureBoxSeparationSpacing;
    private int pictureBoxLabelHeight;
    private string jpgDirectory = String.Empty;
    /// <summary>
    /// Size of each thumbnail cell. Initialize applies it to imageListThumbnails, and
    /// CreateThumbnails fits each image inside it.
    /// </summary>
    private int thumbnailWidth = 120;
    private int thumbnailHeight = 120;
    private Label labelMessage;
    /// <summary>
    /// Share of the height given to the photo slots. OnLayout first gives the list view (1 - scale)
    /// of the height below the directory bar.
    /// </summary>
    private double pictureBoxesToListViewHeightScale = 0.5;
    private DirectoriesBox dirSelectBox;
    private PictureBox dirEntryButton;
    private PictureBox dirBrowseButton;

		/// <summary>
		/// Raised by listViewThumbnails_ItemActivate with the file name, without its folder, of the
		/// one selected thumbnail.
		/// </summary>
		[Category("Key"),Bindable(true)]
		public event PhotoHighlightedEventHandler PhotoHighlighted
		{
			add 
			{ 
				photoHighlightedEventHandler += value; 
			}
			remove 
			{ 
				photoHighlightedEventHandler -= value; 
			}
		}

		/// <summary>
		/// Raised through OnPhotoSelected when a dropped photo is accepted, and on every SetPhoto
		/// call that matches a slot, including a call that clears a duplicate.
		/// </summary>
		[Category("Keypictureboxsel"),Bindable(true)]
		public event PhotoSelectedEventHandler PhotoSelected
		{
			add 
			{ 
				photoSelectedEventHandler += value; 
			}
			remove 
			{ 
				photoSelectedEventHandler -= value; 
			}
		}

    /// <summary>
    /// The setters of these layout properties only store the value; it takes effect at the next
    /// OnLayout.
    /// </summary>
    public int PictureBoxSideSpacing
    {
      get
      {
        return pictureBoxSideSpacing;
      }
      set
      {
        pictureBoxSideSpacing = value;
      }
    }

    public string JpgDirectory
    {
      get
      {
        return jpgDirectory;
      }
      set
      {
        jpgDirectory = value;
      }
    }

    public int PictureBoxSeparationSpacing
    {
      get
      {
        return pictureBoxSeparationSpacing;
      }
      set
      {
        pictureBoxSeparationSpacing = value;
      }
    }

    public double PictureBoxesToListViewHeightScale
    {
      get
      {
        return pictureBoxesToListViewHeightScale;
      }
      set
      {
        pictureBoxesToListViewHeightScale = value;
      }
    }

    /// <summary>
    /// Write-only. Setting it to true makes the running worker stop at its next handoff.
    /// </summary>
    public bool KillThreadCreateThumbnails
    {
      set
      {
        killThreadCreateThumbnails = value;
      }
    }

    public OBPhotoSelector()
    {
      //
      // Required for Windows Form Designer support
      //
      InitTranslationMap();
            
      InitializeComponent();

      // obImager has to be started with the generated password, and both named images created,
      // before any photo is loaded into it. cameraCalibration reads from obImager after that.
      obImager.Start(GetPassword());
			obImager.Create(SagittalOBImageName);
			obImager.Create(CoronalOBImageName);

			cameraCalibration.OBImager = obImager;

			jpgDirectory     = String.Empty;

			InitCI();

      // A control that is still being constructed has not yet been added to a parent, so the list
      // is normally filled later, by Initialize or by a directory action.
      if (this.Parent != null)
      {
        if (this.Parent.Handle != IntPtr.Zero)
        {
          PopulateListView();
        }
      }
    }

    public void Initialize(string[] photoNames, int[] photoTextIDs, int pictureBoxSideSpacing, int pictureBoxSeparationSpacing,
      int pictureBoxLabelHeight, double pictureBoxesToListViewHeightScale)
    {
      // photoNames and photoTextIDs are parallel arrays. If their lengths differ,
      // ArgumentException is thrown before anything changes.
      if (photoNames.GetLength(0) != photoTextIDs.GetLength(0))
      {
        throw new ArgumentException("The 'photoNames' and 'photoTextIDs' arrays do not have the same number of elements");
      }

      SuspendLayout();

      // Removes the slot controls from any earlier call, so Initialize can be called again with a
      // different set of names.
      Clear();

      // Only the coronal and sagittal names are keys in translationMap, so only their text IDs are
      // stored. Any other name keeps an empty caption, because GetTranslation returns an empty
      // string for unknown keys.
      for (int i = 0; i < photoNames.GetLength(0); i++)
      {
        if (photoNames[i] == CoronalFotoName)
        {
          SetTranslationID(CoronalFotoName, photoTextIDs[i]);
        }
        else if (photoNames[i] == SagittalFotoName)
        {
          SetTranslationID(SagittalFotoName, photoTextIDs[i]);
        }
      }

      SetDirEntryButtonIcon(false);
      SetDirBrowseButtonIcon(false);
      toolTipSelectFolder.SetToolTip(dirBrowseButton, GetTranslation("ClickToSelectDirectory"));

      labelMessage.Visible   = true;
      labelMessage.ForeColor = OBColor.SilverGray50;
      labelMessage.Text = GetTranslation("NoJpgInFolder");

      listViewThumbnails.Visible = false;

      this.pictureBoxSideSpacing   = pictureBoxSideSpacing;
      this.pictureBoxSeparationSpacing = pictureBoxSeparationSpacing;
      this.pictureBoxLabelHeight = pictureBoxLabelHeight;
      this.pictureBoxesToListViewHeightScale = pictureBoxesToListViewHeightScale;

      dirSelectBox.Text = jpgDirectory;

      imageListThumbnails.ImageSize = new Size(thumbnailWidth, thumbnailHeight);

      // OnLayout reads this count to size the slots, so it must match the number of slots built
      // below.
      numberOfPictureBoxes = photoNames.GetLength(0);  // do not like this here

      // set up the background panels first

      for (int i = 0; i < numberOfPictureBoxes; i++)
      {
        // The 264x200 size and the Left of width times i are placeholders. OnLayout recomputes
        // every slot's size and position.
        PictureBox pictureBox = new PictureBox();

        pictureBox.AllowDrop = true;
        pictureBox.BackColor = Color.White;
        pictureBox.Location = new Point(0, 0);
        // The index suffix is how the panel handlers find this box: they rebuild "pictureBox" plus
        // the panel's integer Tag.
        pictureBox.Name      = "pictureBox" + i.ToString();
        pictureBox.Size      = new Size(264, 200);
        pictureBox.SizeMode  = PictureBoxSizeMode.StretchImage;
        pictureBox.Left      = pictureBox.Width * i;
        
        // Every slot picture box carries one of these in its Tag. A width and height of 0 mean the
        // slot is empty, so OnLayout gives it the whole bounding box.
        PictureBoxPhotoInfo photoInfo = new PictureBoxPhotoInfo();
                
        photoInfo.photoNumber = i;
        photoInfo.photoName   = photoNames[i];
        photoInfo.photoPath   = String.Empty;
        photoInfo.photoHeight = 0;
        photoInfo.photoWidth  = 0;
        
        pictureBox.Tag = photoInfo;
        
        pictureBox.TabStop = false;

        pictureBox.DragEnter += new DragEventHandler(this.pictureBoxSelectedJpg_DragEnter);
        pictureBox.DragDrop  += new DragEventHandler(this.pictureBoxSelectedJpg_DragDrop);
        pictureBox.Click     += new EventHandler(this.pictureBox_Click);

        this.Controls.Add(pictureBox);

        // add a panel to put behind each picture box.  The panel 
        // will expose where we can drop our photos

        Panel panelForPictureBox = new Panel();

        panelForPictureBox.Name = "panelForPictureBox" + i.ToString();
        panelForPictureBox.Location = new Point(0, 0);
        panelForPictureBox.Size = new Size(pictureBox.Width, pictureBox.Height);
        panelForPictureBox.Left = pictureBox.Width * i;
        // An integer index, used by bgPanel_Click and bgPanelSelectedJpg_DragDrop to find the
        // matching picture box by name.
        panelForPictureBox.Tag  = i;

        panelForPictureBox.BackColor = Color.White;
        panelForPictureBox.AllowDrop = true;

        // hooked onto the same event handlers in this control.
        panelForPictureBox.DragEnter += new DragEventHandler(this.bgPanelSelectedJpg_DragEnter);
        panelForPictureBox.DragDrop += new DragEventHandler(this.bgPanelSelectedJpg_DragDrop); 
        panelForPictureBox.Click += new EventHandler(this.bgPanel_Click); 

        panelForPictureBox.SendToBack();

        this.Controls.Add(panelForPictureBox);

        // add labels to identify the photo name
        Label labelForPictureBox = new Label();

        // The caption starts as the translated photo name. SetPhoto, TranslateUI and a successful
        // drop append " - " and the file name.
        labelForPictureBox.Text = GetTranslation(photoNames[i]);

        labelForPictureBox.Location  = new Point(0, 0);
        labelForPictureBox.Name      = "labelForPictureBox" + i.ToString();
        labelForPictureBox.Size      = new Size(pictureBox.Width, pictureBoxLabelHeight);
        labelForPictureBox.Left      = pictureBox.Width * i;
        labelForPictureBox.Tag       = i;
        labelForPictureBox.TextAlign = ContentAlignment.MiddleLeft;

        this.Controls.Add(labelForPictureBox);
      }

      ResumeLayout(true);

      ListViewThumbnailsRefresh();

      Refresh();

      // populate listview
      if (this.Parent != null && this.Parent.IsHandleCreated)
      {
        if (jpgDirectory == String.Empty || jpgDirectory == null)
        {
          if (Visible)
          {
            SelectDirectory();
            return;
          }
        }

        labelMessage.Visible = false;
        listViewThumbnails.Visible = true;

        PopulateListView();
      }
    }
    
    /// <summary>
    /// Walks the child controls from last to first, because removing a control while walking
    /// forward would shift the later ones and skip some. It removes every slot picture box but
    /// keeps the two button boxes, removes every Panel, and removes every Label except
    /// labelMessage.
    /// </summary>
    public void Clear()
    {
      Control.ControlCollection columns = Controls;
      Control control = null;

      int numControls = columns.Count;

      for (int i = numControls - 1; i > -1; i--)
      {
        control = columns[i];

        if (control is PictureBox)
        {
          if ((PictureBox)control != dirEntryButton && (PictureBox)control != dirBrowseButton)
          {
            control.Dispose();

            this.Controls.Remove(control);
          }
        }
        else if (control is Panel)
        {
          control.Dispose();

          this.Controls.Remove(control);
        }
        else if (control is Label)
        {
          if ((Label)control != labelMessage)
          {
            control.Dispose();
          
            this.Controls.Remove(control);
          }
        }
      }

      // ListView.Clear removes both items and columns; PopulateListView adds its column back.
      listViewThumbnails.Clear();

      imageListThumbnails.Images.Clear();
    }

		private void InitCI()
		{
		}

		/// <summary>
		/// Existing captions and the tooltip are translated again at once when a translator is
		/// given; passing null only stores it.
		/// </summary>
		public void SetTranslator(IZalmeZa aTranslator)
		{
			translator = aTranslator;

			if(translator != null)
			{
				TranslateUI();
			}
		}

		protected void InitTranslationMap()
		{
			// GetFields returns the public fields, including the constants, of the nested text
			// class. Each field name becomes a key with ID 0.
			System.Type 			m = typeof(OBPhotoSelectorText);
			System.Reflection.FieldInfo[] fields = m.GetFields();
			
			foreach (System.Reflection.FieldInfo fi in fields) 
			{
				// Hashtable.Add throws on a duplicate key, and that exception is ignored here, so
				// a repeated name keeps its first entry.
				try
				{
					translationMap.Add(fi.Name, 0);
				}
				catch
				{
				}
			}

			PresetTranslationMap();
		}

    /// <summary>
    /// Gives fixed IDs to the message keys. CoronalFoto, SagittalFoto and CameraTooCloseToSubject
    /// stay at 0 here; Initialize sets the two photo names.
    /// </summary>
    private void PresetTranslationMap()
    {
      SetTranslationID("Warning",                 31013);
      SetTranslationID("Error",                   32010);
      SetTranslationID("InvalidImage",            31014);
      SetTranslationID("ValidatingPhoto",         31015);
      SetTranslationID("ProblemInPhoto",          31016);
      SetTranslationID("ProblemsInPhoto",         31017);
      SetTranslationID("PhotoCannotBeAccepted",   32011);
      SetTranslationID("PhotoMayLeadToPoorResults", 31018);
      SetTranslationID("InvalidImageFile",        32012);
      SetTranslationID("FileFormatNotSupported",  32003);
      SetTranslationID("CameraNotSupported",      32006);
      SetTranslationID("PhotoResolutionIsLow",    31008);
      SetTranslationID("ZoomNotInTelephoto",      31003);
      SetTranslationID("PhotoIsDigitallyZoomed",  31004);
      SetTranslationID("CameraTooCloseToSubject", 31010);
      SetTranslationID("NoBlackBackground",       31005);

      SetTranslationID("ClickToSelectDirectory",  10035);
      SetTranslationID("NoJpgInFolder",           10036);
      SetTranslationID("BrowseForPhotos",         10034);
    }

		/// <summary>
		/// Returns false and changes nothing when textID is not a key, so callers cannot add keys
		/// this way.
		/// </summary>
		public bool SetTranslationID(string textID, int translationID)
		{
			if(translationMap.ContainsKey(textID))
			{
				translationMap[textID] = translationID;
        
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns 0 both for unknown keys and for keys that have not been given an ID yet.
		/// </summary>
		public int GetTranslationID(string textID)
		{
			if(translationMap.ContainsKey(textID))
			{
				return (int)translationMap[textID];
			}

			return 0;
		}

		/// <summary>
		/// A known key is resolved by passing its numeric ID to the translator, even when that ID
		/// is still 0. An unknown key returns an empty string without calling the translator.
		/// </summary>
		public string GetTranslation(string textID)
		{
			if(translationMap.ContainsKey(textID))
			{
				return(translator.GetTranslation((int)translationMap[textID]));
			}

			return(String.Empty);		// otherwise return an empty string
		}

		/// <summary>
		/// For each slot picture box, scans all controls for the label named after its photoNumber
		/// and rewrites it. The file name is appended when the slot has a path.
		/// </summary>
		public void TranslateUI()
		{
			if(translator != null)
			{
				PictureBox pictureBox = null;
				Label      label = null;

				foreach(Control control in Controls)
				{
					// The cast to PictureBoxPhotoInfo relies on every PictureBox except the two
					// buttons having been created by Initialize.
					if(control is PictureBox && 
						(PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton)
					{
						pictureBox = (PictureBox)control;

						foreach(Control lableControl in Controls)
						{
							if(lableControl is Label && lableControl.Name == "labelForPictureBox" + ((PictureBoxPhotoInfo)pictureBox.Tag).photoNumber)
							{ 
								label = (Label)lableControl;

								if(((PictureBoxPhotoInfo)pictureBox.Tag).photoPath != String.Empty)
								{
									label.Text = GetTranslation(((PictureBoxPhotoInfo)pictureBox.Tag).photoName) + " - " +  Path.GetFileName(((PictureBoxPhotoInfo)pictureBox.Tag).photoPath);
								}
								else
								{
									label.Text = GetTranslation(((PictureBoxPhotoInfo)pictureBox.Tag).photoName);
								}
							}
						}
					}
				}

      toolTipSelectFolder.SetToolTip(dirBrowseButton, GetTranslation("ClickToSelectDirectory"));      
      }
		}

		/// <summary>
		/// Lists the folder and fills the list view at once with placeholder images. It then starts
		/// a new worker thread that replaces each placeholder with a real thumbnail.
		/// </summary>
		public void PopulateListView()
		{
      try
      {
        // Any failure here, such as an empty or missing directory, is treated as a folder with no
        // JPEG files.
        jpgFileNames = Directory.GetFileSystemEntries(jpgDirectory, "*.jpg");
      }
      catch
      {
        jpgFileNames = new string[0];
      }

      if (jpgFileNames.Length == 0)
      {
        labelMessage.Visible = true;
        labelMessage.Text    = GetTranslation("NoJpgInFolder");
        listViewThumbnails.Visible = false;
      }
      else
      {
        labelMessage.Visible = false;
        labelMessage.Text    = String.Empty;
        listViewThumbnails.Visible = true;
      }

      // Placeholders come first so that every image index used by the items below already exists
      // when the worker starts replacing entries.
      CreateDummyThumbnails();

      listViewThumbnails.Clear();

      listViewThumbnails.LargeImageList = imageListThumbnails;

      listViewThumbnails.Columns.Add(String.Empty, -1, HorizontalAlignment.Left);

      int imgIndex = 0;
      string jpgFileName;

      foreach (string photoPath in jpgFileNames)
      {
				jpgFileName = Path.GetFileName(photoPath);

        // The image index is the file's position in jpgFileNames, which is the same index the
        // worker writes its thumbnail to.
        ListViewItem item = new ListViewItem(jpgFileName, imgIndex);

        // The full path in Tag is what the click, drag-and-drop and activation handlers read.
        item.Tag = photoPath;

        listViewThumbnails.Items.Add(item);

        imgIndex++;
      }
      
      // The earlier worker is not joined. Once the new thread is stored in threadCreateThumbnails,
      // the old one finds at its next lock that it is no longer current and leaves its loop.
      ThreadStart threadCreateThumbnailsStart = new ThreadStart(CreateThumbnails);

      threadCreateThumbnails = new Thread(threadCreateThumbnailsStart);
      // A background thread does not keep the process alive, and the lower priority leaves the UI
      // responsive while files are decoded.
      threadCreateThumbnails.IsBackground = true;
      threadCreateThumbnails.Priority = ThreadPriority.BelowNormal;

      // Cleared before the thread starts; otherwise a flag left set by SelectDirectory would stop
      // the new worker at its first thumbnail.
      killThreadCreateThumbnails = false;

      threadCreateThumbnails.Start();
		}

    /// <summary>
    /// Runs on the UI thread through Invoke. A handoff posted by a thread other than the current
    /// worker is dropped, so a slow worker for an older folder cannot overwrite entries for the new
    /// one.
    /// </summary>
    private void ImageListThumbnailsAddThreadSafeThumbnail()
    {
      if (threadSafeThumbnailOwner != threadCreateThumbnails)
      {
        return;
      }

      imageListThumbnails.Images[threadSafeThumbnailIndex] = threadSafeThumbnail;
    }

    /// <summary>
    /// Adds one blank thumbnail for each listed file, with white as the mask color, so every list
    /// item has an image straight away.
    /// </summary>
    private void CreateDummyThumbnails()
    {
      imageListThumbnails.Images.Clear();

      IntPtr extraData = new IntPtr(0);

      // GetThumbnailImage requires an abort callback; ThumbnailCallback always returns false.
      Image.GetThumbnailImageAbort dummyCallBack =
        new Image.GetThumbnailImageAbort(ThumbnailCallback);

      Bitmap tempBitmap = new Bitmap(thumbnailWidth, thumbnailHeight);
      Image  thumbnail  = tempBitmap.GetThumbnailImage(thumbnailWidth, thumbnailHeight, dummyCallBack, extraData);

      for (int i = 0; i < jpgFileNames.GetLength(0); i++)
      {
        imageListThumbnails.Images.Add(thumbnail, Color.White);
      }

      listViewThumbnails.Refresh();

      tempBitmap.Dispose();
    }

    /// <summary>
    /// Runs on the worker thread. Each file is decoded, scaled to fit the cell, drawn centered on
    /// one reused canvas, and handed to the UI thread under the lock. Example: a 4000x3000 photo
    /// gives tbW 120 and tbH round(0.75*120) = 90, drawn at y offset 15. A 3000x4000 photo gives
    /// 90x120 at x offset 15.
    /// </summary>
    private void CreateThumbnails()
    {
      Bitmap img = new Bitmap(1, 1);
      Image thumb = null; 

      int tbW = 0, tbH = 0;

      int imgIndex = 0;

      bool jpegOk = true;

      Bitmap thumbnailCanvas = new Bitmap(thumbnailWidth, thumbnailHeight);

      Graphics thumbnailCanvasDrawer = Graphics.FromImage(thumbnailCanvas);

      IntPtr extraData = new IntPtr(0);

      Image.GetThumbnailImageAbort noOpCallback =
        new Image.GetThumbnailImageAbort(ThumbnailCallback);

      // create thumbnail from jpgFileNames array

      foreach (string jpgFileName in jpgFileNames)
      {
        // load the jpeg fileNames
        try
        {
          // Disposing the previous bitmap before loading the next releases its file. On the first
          // pass this disposes the 1x1 starter bitmap.
          img.Dispose();
          img = (Bitmap)Bitmap.FromFile(jpgFileName);
          jpegOk = true;
        }
        catch
        {
          jpegOk = false;
        }

        // resize the image from the jpeg
        if (jpegOk)
        {
          // The longer side is fitted to the cell, and the zero checks avoid division by zero. A
          // square image takes the else branch and fills the whole 120x120 cell.
          if (img.Height > img.Width)
          {
            if (img.Height > 0)
            {
              tbW = (int)Math.Round((double)img.Width / (double)img.Height * thumbnailWidth);
            }
            else
            {
              tbW = thumbnailWidth;
            }

            tbH = thumbnailHeight;
          }
          else
          {
            tbW = thumbnailWidth;

            if (img.Width > 0)
            {
              tbH = (int)Math.Round((double)img.Height / (double)img.Width * thumbnailHeight);
            }
            else
            {
              tbH = thumbnailHeight;
            }
          }

          thumb = img.GetThumbnailImage(tbW, tbH, noOpCallback, extraData);
        }

        // paint a thumbnail image
        thumbnailCanvasDrawer.FillRectangle(new SolidBrush(Color.White), 0, 0, thumbnailWidth, thumbnailHeight);

        if (jpegOk)
        {
          thumbnailCanvasDrawer.DrawImage(thumb, (int)Math.Round((thumbnailWidth - tbW) / 2.0), (int)Math.Round((thumbnailHeight - tbH) / 2.0), tbW, tbH);
          thumb.Dispose();
          // The border is drawn at width and height minus one so the one-pixel frame stays inside
          // the bitmap.
          thumbnailCanvasDrawer.DrawRectangle(new Pen(OBColor.SilverGray50, 1), 0, 0, thumbnailWidth - 1, thumbnailHeight - 1);
        }
        else
        {
          // if we cannot make a thumbnail of the file, we create an exclamation mark

          Image invalidImage = null;

          // For a file that cannot be decoded, an icon from the assembly resources is centered on
          // the canvas. If the resource set is missing, the cell stays white with only its border.
          ResourceManager rm = new ResourceManager("OBPhotoSelector.obPhotoSelectorResources", Assembly.GetExecutingAssembly());

          try
          {
            invalidImage = (Image)(rm.GetObject("InvalidImage.bmp"));
            thumbnailCanvasDrawer.DrawImage(invalidImage, (int)Math.Round((thumbnailWidth - invalidImage.Width) / 2.0), (int)Math.Round((thumbnailHeight - invalidImage.Height) / 2.0), invalidImage.Width, invalidImage.Height);
          }
          catch (MissingManifestResourceException)
          {
            // No strings resource defined for thecurrent culture, 
            // and the NeutralResourcesLanguage attribute 
            // wasn't applied or specified the fallbackLocation argument. 
          }

          thumbnailCanvasDrawer.DrawRectangle(new Pen(OBColor.SilverGray50, 1), 0, 0, thumbnailWidth - 1, thumbnailHeight - 1);
        }

        // hand the thumbnail over to the UI thread for adding it to imageListThumbnails
        lock (threadSafeThumbnailLock)
        {
          // SelectDirectory sets this flag to stop the loop before a new folder is listed.
          // PopulateListView clears it again before it starts a new thread. A worker that is no
          // longer the current thumbnail thread also stops.
          if (killThreadCreateThumbnails || threadCreateThumbnails != Thread.CurrentThread)
          {
            break;
          }

          threadSafeThumbnail      = thumbnailCanvas;
          threadSafeThumbnailIndex = imgIndex;
          threadSafeThumbnailOwner = Thread.CurrentThread;

          try
          {
            // Invoke waits until the UI thread has stored the image, so the canvas is not redrawn
            // while it is in use. Invoke throws if the control or its handle is gone, and the loop
            // then ends.
            this.Invoke(new ImageListThumbnailsAddThreadSafeThumbnailDelegate(ImageListThumbnailsAddThreadSafeThumbnail));
          }
          catch
          {
            break;
          }
        }

        // The list view is repainted after each thumbnail only while the parent is visible.
        if (this.Parent != null && this.Parent.Visible)
        {
          try
          {
            this.Invoke(new ListViewThumbnailsRefreshDelegate(ListViewThumbnailsRefresh));
          }
          catch
          {
            break;
          }
        }

        imgIndex++;
      }

      // Also reached after a break, so the canvas and the last decoded file are always released.
      thumbnailCanvas.Dispose();
      img.Dispose();		// must be disposed to release file lock on jpeg files
    }

		/// <summary>
		/// Loads the file, validates it through obImager and cameraCalibration, and either rejects
		/// it with an error, asks the user about warnings, or places it in the slot. Any exception,
		/// such as a file that cannot be decoded, shows the "InvalidImageFile" message and leaves
		/// the slot unchanged.
		/// </summary>
		private void PictureBoxDisplayPhotoFromPath(PictureBox pictureBox, string photoPath)
		{
			Label label = null;

      string selectedPhotoStatus = String.Empty;

      foreach (Control control in Controls)
      {
        if (control is Label && control.Name == "labelForPictureBox" + ((PictureBoxPhotoInfo)pictureBox.Tag).photoNumber)
        { 
          label = (Label)control;

          break;
        }
      }

			Image image       = null;

      bool invalidImage = false;
      bool warnUser     = false;
      bool acceptPhoto  = true;
      int  problemCount = 0;

      string selectedPhotoMessage = String.Empty;
      // Bullet prefix put before each problem line of the message box text.
      string selectedPhotoStatusWordBreak = new string('●', 1) + " ";

      try
      {
        image = new Bitmap(photoPath);

        // paint the photo.  If we have a valid photo, then we can send the photo in the picturebox to the controller

				Cursor oldCursor = this.Cursor;

				this.Cursor = Cursors.WaitCursor;

        // The caption shows the "validating" text during the checks, and its old text is put back
        // before any dialog appears.
        if (label != null)
        {
          selectedPhotoStatus = label.Text;
          label.Text = GetTranslation("ValidatingPhoto");
          label.Refresh();
        }

        if (((PictureBoxPhotoInfo)pictureBox.Tag).photoName == CoronalFotoName)
        {
          obImager.Active = CoronalOBImageName;

          obImager.LoadFromMemory(GraphicUtilities.ConvertImageToByteArray(image, 30));
        }
        else if (((PictureBoxPhotoInfo)pictureBox.Tag).photoName == SagittalFotoName)
        {
          obImager.Active = SagittalOBImageName;

          obImager.LoadFromMemory(GraphicUtilities.ConvertImageToByteArray(image, 30));
        }
            
        // Unsupported format and unknown camera mark the photo invalid. Every check after these
        // only sets warnUser.
        if (obImager.FileFormat !=  FILE_EXIF_JPEG && obImager.FileFormat != FILE_EXIF_JPEG_411)
        {
          problemCount++;

          invalidImage = true;

          selectedPhotoMessage += selectedPhotoStatusWordBreak + GetTranslation("FileFormatNotSupported") + Environment.NewLine;
        }

        if (cameraCalibration.Type == CameraCalibration.CameraType.Unknown)
        {
          problemCount++;

          invalidImage = true;

          selectedPhotoMessage += selectedPhotoStatusWordBreak + GetTranslation("CameraNotSupported") + Environment.NewLine;
        }

        
        // The resolution check depends on orientation. For a 3000x4000 portrait photo, 4000 is
        // compared with the long-dimension minimum and 3000 with the short one.
        if (image.Width >= image.Height)
        {
          if (image.Width < cameraCalibration.MinimumResolutionLongDimension || image.Height < cameraCalibration.MinimumResolutionShortDimension)
          {
            problemCount++;

            warnUser = true;

            selectedPhotoMessage += selectedPhotoStatusWordBreak + GetTranslation("PhotoResolutionIsLow") + Environment.NewLine;
          }
        }
        else
        {
          if (image.Height < cameraCalibration.MinimumResolutionLongDimension || image.Width < cameraCalibration.MinimumResolutionShortDimension)
          {
            problemCount++;

            warnUser = true;

            selectedPhotoMessage += selectedPhotoStatusWordBreak + GetTranslation("PhotoResolutionIsLow") + Environment.NewLine;
          }
        }

        // A focal length more than 0.1 below the maximum telephoto value counts as not zoomed to
        // telephoto.
        if (cameraCalibration.FocalLength < cameraCalibration.FocalLengthAtMaxTele - 0.1)
        {
          problemCount++;

          warnUser = true;

          selectedPhotoMessage += selectedPhotoStatusWordBreak + GetTranslation("ZoomNotInTelephoto") + Environment.NewLine;
        }

        double digitalZoom = 1.0;

        digitalZoom = cameraCalibration.DigitalZoom;

        // Any digital zoom factor outside 0.99 to 1.01 causes a warning; for example, 1.005 passes
        // and 1.02 warns.
        if (Math.Abs(1 - digitalZoom) > 0.01)
        {
          problemCount++;

          warnUser = true;

          selectedPhotoMessage += selectedPhotoStatusWordBreak + GetTranslation("PhotoIsDigitallyZoomed") + Environment.NewLine;
        }

        // The result is multiplied by 100 and compared with 40, so it is treated as a fraction.
        // For example, 0.35 becomes 35, which warns, and the rounded "35" is formatted into the
        // message.
        double blackBackgroundPixelPercentage = obImager.PixelsBelowThreshold(60) * 100;

        if (blackBackgroundPixelPercentage < 40)
        {
          problemCount++;

          warnUser = true;

          selectedPhotoMessage += selectedPhotoStatusWordBreak + 
            String.Format(GetTranslation("NoBlackBackground"), Convert.ToUInt32(blackBackgroundPixelPercentage).ToString()) + Environment.NewLine;
        }

				this.Cursor = oldCursor;

        if (label != null)
        {
          label.Text  = selectedPhotoStatus;
          label.Refresh();
        }

        // Invalid takes precedence over warnings. problemCount includes warnings, so an
        // unsupported format together with low resolution gives a count of 2, the plural heading,
        // and still a rejection.
        if (invalidImage)
        {
          if (problemCount > 1)
          {
            selectedPhotoMessage = GetTranslation("ProblemsInPhoto")   + ":" + Environment.NewLine + Environment.NewLine + selectedPhotoMessage;
          }
          else
          {
            selectedPhotoMessage = GetTranslation("ProblemInPhoto")    + ":" + Environment.NewLine + Environment.NewLine + selectedPhotoMessage;
          }

          selectedPhotoMessage += Environment.NewLine + GetTranslation("PhotoCannotBeAccepted");

          MessageBox.Show(selectedPhotoMessage, GetTranslation("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);

          acceptPhoto = false;
        }
        else if (warnUser)
        {
          if (problemCount > 1)
          {
            selectedPhotoMessage = GetTranslation("ProblemsInPhoto")   + ":" + Environment.NewLine + Environment.NewLine + selectedPhotoMessage;
          }
          else
          {
            selectedPhotoMessage = GetTranslation("ProblemInPhoto")   + ":" + Environment.NewLine + Environment.NewLine + selectedPhotoMessage;
          }

          selectedPhotoMessage += Environment.NewLine + GetTranslation("PhotoMayLeadToPoorResults");

          // Answering Yes to the warning dialog accepts the photo anyway; No rejects it.
          if (MessageBox.Show(selectedPhotoMessage, GetTranslation("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
          {
            acceptPhoto = true;
          }
          else
          {
            acceptPhoto = false;
          }
        }

        if (acceptPhoto)
        {
          // The photo's own size is stored both on the control and in the Tag. OnLayout later uses
          // the Tag size for the aspect ratio.
          pictureBox.Width  = ((PictureBoxPhotoInfo)pictureBox.Tag).photoWidth  = image.Width;
          pictureBox.Height = ((PictureBoxPhotoInfo)pictureBox.Tag).photoHeight = image.Height;

          // Also stores the path and clears any other slot that shows the same file, before the
          // caption and the event use them.
          SetPhotoInPictureBox(pictureBox, image, photoPath);

          if (label != null)
          {
            label.Text = GetTranslation(((PictureBoxPhotoInfo)pictureBox.Tag).photoName) + " - " + Path.GetFileName(photoPath);
          }   

          OnPhotoSelected(pictureBox);
        }
      }
      catch
      {
			  invalidImage = true;
        warnUser     = false;

        MessageBox.Show(GetTranslation("InvalidImageFile"), GetTranslation("InvalidImage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
		}

    /// <summary>
    /// Returns the path stored for the slot with this name, or an empty string if no slot matches
    /// or the slot is empty. If several slots match, the last one wins.
    /// </summary>
    public string PathForPhoto(string photoName)
    {
      string photoPath = String.Empty;

      foreach (Control control in Controls)
      {
        if (control is PictureBox &&
          (PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton &&
          ((PictureBoxPhotoInfo)control.Tag).photoName == photoName)
        {
          PictureBox pictureBox = (PictureBox)control;

          photoPath = ((PictureBoxPhotoInfo)pictureBox.Tag).photoPath;
        }
      }

      return(photoPath);
    }

		/// <summary>
		/// Public way to put a photo in a slot, or to clear it by passing null. Clearing sets the
		/// size to 0x0 so OnLayout gives the slot its full box. The path and caption are updated,
		/// and PhotoSelected is raised even when the slot is cleared.
		/// </summary>
		public void SetPhoto(string photoName, System.Drawing.Image photo, string photoPath)
		{
			foreach(Control control in Controls)
			{
				if(control is PictureBox && 
					(PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton &&
					((PictureBoxPhotoInfo)control.Tag).photoName == photoName)
				{
					PictureBox pictureBox = (PictureBox)control;

					if(photo != null)
					{
            control.Width  = ((PictureBoxPhotoInfo)control.Tag).photoWidth  = photo.Width;
            control.Height = ((PictureBoxPhotoInfo)control.Tag).photoHeight = photo.Height;

						SetPhotoInPictureBox(pictureBox, photo, photoPath);
					}
					else
					{
						control.Width  = ((PictureBoxPhotoInfo)control.Tag).photoWidth  = 0;
						control.Height = ((PictureBoxPhotoInfo)control.Tag).photoHeight = 0;

						SetPhotoInPictureBox(pictureBox, photo, photoPath);
					}
					Label label = null;

					foreach(Control lableControl in Controls)
					{
						if(lableControl is Label && lableControl.Name == "labelForPictureBox" + ((PictureBoxPhotoInfo)pictureBox.Tag).photoNumber)
						{ 

							label = (Label)lableControl;

							if(photoPath != String.Empty)
							{
								label.Text = GetTranslation(((PictureBoxPhotoInfo)pictureBox.Tag).photoName) + " - " +  Path.GetFileName(photoPath);
							}
							else
							{
								label.Text = GetTranslation(((PictureBoxPhotoInfo)pictureBox.Tag).photoName);
							}

							((PictureBoxPhotoInfo)pictureBox.Tag).photoPath = photoPath;

							break;
						}
					}

					OnPhotoSelected(pictureBox);
				}
			}
		}

		/// <summary>
		/// Returns the image the slot currently shows, which may be the resampled copy made by
		/// SetPhotoInPictureBox rather than the image that was passed in.
		/// </summary>
		public System.Drawing.Image GetPhoto(string photoName)
		{
			System.Drawing.Image photo = null;

			foreach(Control control in Controls)
			{
				if(control is PictureBox && 
					(PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton &&
					((PictureBoxPhotoInfo)control.Tag).photoName == photoName)
				{
					PictureBox photoSelectorControlUniversalPictureBox = (PictureBox)control;

					photo = photoSelectorControlUniversalPictureBox.Image;

					break;
				}
			}

			return photo;
		}

		/// <summary>
		/// Puts an image into a slot scaled so its longer side is 1600 pixels. For example,
		/// 4000x3000 becomes 1600 by ceil(3000*0.4) = 1200, and 3000x4000 becomes 1200x1600. Images
		/// whose longer side is already 1600 are used as they are. Null input, or one of the two
		/// button boxes, is ignored.
		/// </summary>
		private void SetPhotoInPictureBox(PictureBox pb, System.Drawing.Image img, string photoPath)
    {      
		  System.Drawing.Image bigPrev = null;

      if (pb == null)
      {
        return;
      }

      if (pb == dirBrowseButton || pb == dirEntryButton)
      {
        return;
      }

		  // A null image clears the picture and returns before the path is stored; SetPhoto sets
		  // the path itself afterwards.
		  if (img == null)
		  {
			pb.Image= img;
			return;
		  }

      int defaultImageWidth = 1600;

      if (img.Width >= img.Height)
      {
        if (img.Width != defaultImageWidth)
        {
          int newWidth  = defaultImageWidth;
          int newHeight = (int)Math.Ceiling((img.Height * (((double)defaultImageWidth) / img.Width)));

          bigPrev = GraphicUtilities.ResampleImage(img, newWidth , newHeight, true);

          pb.Image = bigPrev;
        }
        else
        {
          pb.Image = img;
        }
      }
		  else
		  {
        if (img.Height != defaultImageWidth)
        {
          int newWidth  = (int)Math.Ceiling((img.Width * (((double)defaultImageWidth) / img.Height)));
          int newHeight = defaultImageWidth;
          bigPrev = GraphicUtilities.ResampleImage(img, newWidth, newHeight, true);
 
          pb.Image = bigPrev;
        }
        else  
        {
          pb.Image = img;
        }
		  }

			((PictureBoxPhotoInfo)pb.Tag).photoPath = photoPath;

			// need to unselect any image selected from another control
			if(photoPath != String.Empty)
			{
        foreach(Control control in Controls)
        {
          if(control is PictureBox && 
            (PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton)
          {
            PictureBox pictureBox = (PictureBox)control;

            if(pictureBox != pb && ((PictureBoxPhotoInfo)control.Tag).photoPath == photoPath)
            {
              SetPhoto(((PictureBoxPhotoInfo)control.Tag).photoName, null, String.Empty);
            }
          }
        }
			}
    }

		/// <summary>
		/// Sets the kill flag first, so the running worker stops at its next handoff while the
		/// modal dialog is open. OK with an existing folder lists the new folder. Cancel lists the
		/// current folder again, which restarts the stopped thumbnail work; any other result does
		/// nothing.
		/// </summary>
		private void SelectDirectory()
		{
			killThreadCreateThumbnails = true;

			FolderBrowserDialog dirDialog = new FolderBrowserDialog();
		
			dirDialog.Reset();

			dirDialog.ShowNewFolderButton = false;

			dirDialog.SelectedPath = jpgDirectory; 		// ok to be null

			dirDialog.Description  = GetTranslation("BrowseForPhotos");

			DialogResult result = dirDialog.ShowDialog();

			if(result == DialogResult.OK)
			{
				if(Directory.Exists(dirDialog.SelectedPath))
				{
					jpgDirectory = dirDialog.SelectedPath;

          dirSelectBox.Text = jpgDirectory;
          // Puts the caret at the end of the path text with nothing selected.
          dirSelectBox.SelectionLength = 0;
          dirSelectBox.SelectionStart = dirSelectBox.TextLength;

          listViewThumbnails.Focus();

					PopulateListView();
				}
			}
			else if(result == DialogResult.Cancel)
			{
				if(jpgDirectory != null && jpgDirectory != String.Empty)
				{
					PopulateListView();
				}
			}
		}

    /// <summary>
    /// Draws a 24x24 button image: a two-pixel bar on each side and a triangle between them. The
    /// pressed state shrinks the triangle by one pixel on each side. Any drawing error is ignored,
    /// leaving the bitmap blank or partly drawn.
    /// </summary>
    private void SetDirEntryButtonIcon(bool showClicked)
    {
      dirEntryButton.SuspendLayout();

      Bitmap arrowBitmap      = new Bitmap(24, 24);

      Pen darkBluePen  = new Pen(Color.FromArgb(120, 150, 190));
      Pen lightBluePen = new Pen(Color.FromArgb(160, 190, 230));

      Brush  arrowBrush  = new SolidBrush((Color)OBColor.EditorBackColor);

      try
      {
        Graphics arrowGraphics = Graphics.FromImage(arrowBitmap);

        arrowGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        arrowGraphics.DrawLine(darkBluePen,  new Point(0,  3), new Point(0,  21));
        arrowGraphics.DrawLine(lightBluePen, new Point(1,  3), new Point(1,  21));

        if (!showClicked)
        {
          arrowGraphics.FillPolygon(arrowBrush, new Point[] { new Point(6, 6), new Point(18, 12), new Point(6, 18) });
        }
        else
        {
          arrowGraphics.FillPolygon(arrowBrush, new Point[] { new Point(7, 7), new Point(17, 12), new Point(7, 17) });
        }

        arrowGraphics.DrawLine(darkBluePen,  new Point(22, 3), new Point(22, 21));
        arrowGraphics.DrawLine(lightBluePen, new Point(23, 3), new Point(23, 21));

        arrowGraphics.Dispose();
      }
      catch
      {
      }

      arrowBrush.Dispose();

      dirEntryButton.Image = arrowBitmap;

      dirEntryButton.ResumeLayout(true);

      dirEntryButton.Refresh();
    }

    /// <summary>
    /// Draws the folder icon from the resources at 17x17 with a 3-pixel offset, or at 15x15 with a
    /// 4-pixel offset when pressed, so it looks pushed in. If the resource cannot be read, the
    /// button gets a blank 24x24 bitmap.
    /// </summary>
    private void SetDirBrowseButtonIcon(bool showClicked)
    {
      dirBrowseButton.SuspendLayout();

      Bitmap browseFolderIcon = null;
      Bitmap browseFolderBitmap = new Bitmap(24, 24);

      ResourceManager rm = new ResourceManager("OBPhotoSelector.obPhotoSelectorResources", Assembly.GetExecutingAssembly());

      try
      {
        browseFolderIcon = ((Icon)(rm.GetObject("openfolder.ico"))).ToBitmap();

        Graphics buttonIconGraphics = Graphics.FromImage(browseFolderBitmap);

        buttonIconGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        if (!showClicked)
        {
          buttonIconGraphics.DrawImage(browseFolderIcon, 3, 3, 17, 17);
        }
        else
        {
          buttonIconGraphics.DrawImage(browseFolderIcon, 4, 4, 15, 15);
        }
      }
      catch
      {
      }

      dirBrowseButton.Image = browseFolderBitmap;

      dirBrowseButton.ResumeLayout(true);

      dirBrowseButton.Refresh();
    }

    /// <summary>
    /// Target for Invoke from the worker thread, so the repaint runs on the UI thread.
    /// </summary>
    private void ListViewThumbnailsRefresh()
    {
      listViewThumbnails.Refresh();
    }

		//
		// == Application specific functions ==
		//
		public string GetPassword()
		{
			// Builds the string passed to obImager.Start from the seed. Every character has
			// today's month or today's day subtracted from its code, so the result changes from
			// day to day.
			int aux, i, d, m;    
			string passwd, res;

			//day and month
			DateTime now = DateTime.Now;
			d = now.Day;
			m = DateTime.Now.Month;

			passwd = "PASSWORD_SEED_PLACEHOLDER";
			res = String.Empty;
			char c;

			for (i = 0; i < passwd.Length; i++)
			{
				c = passwd[i];
				// Index 0 gives (0+1)%2 = 1, so the characters at even indices lose the month and
				// those at odd indices lose the day. For example, on the 14th every odd-index
				// character drops by 14 code units. The default case is never reached.
				aux = (i + 1) % 2;

				switch(aux)
				{
				case 0:
					c = (char)(c - d);
					break;
				case 1:
					c = (char)(c - m);
					break;
				default:
					break;
				}

				res = res + c;
			}

			return res;
		}

    /// <summary>
    /// Abort callback for GetThumbnailImage. It always returns false, which means never abort.
    /// </summary>
    private bool ThumbnailCallback()
    {
      return false;
    }

    /// <summary>
    /// Places the directory bar across the top, the list view (or the message label over it) below
    /// it, and the photo slots in the remaining height. The slot layout is recomputed inside the
    /// loop for every slot, and the same values come out each time.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs levent)
    {
      base.OnLayout (levent);

      if (Controls.Count > 0)
      {
        listViewThumbnails.Width = Width;
        labelMessage.Width = listViewThumbnails.Width;

        // The browse button sits at the right edge and the entry button just left of it. The text
        // box fills the width that remains and is centered vertically in the bar.
        dirEntryButton.Height  = dirBrowseButton.Height;
       
        dirSelectBox.Top = (int)((dirBrowseButton.Height - dirSelectBox.Height) / 2.0);
        dirSelectBox.Left  = 3;

        dirBrowseButton.Left = Width - dirBrowseButton.Width;
        dirEntryButton.Left  = dirBrowseButton.Left - dirEntryButton.Width;
      
        dirSelectBox.Width   = Width - dirSelectBox.Left - dirBrowseButton.Width - dirEntryButton.Width;

        // First list height, before the slots are measured. The else branch below may grow it to
        // take any height the slots do not need.
        listViewThumbnails.Height = (int)((Height - dirBrowseButton.Height) * (1.0 - pictureBoxesToListViewHeightScale));
        labelMessage.Height = listViewThumbnails.Height;

        foreach (Control control in Controls)
        {
          if (control is PictureBox &&
            (PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton)
          {
            // Each slot box is the usable width divided evenly, with a 4:3 height. Example: Width
            // 624, side 10, separation 20, two slots give spacing 40, boundingWidth round(584/2) =
            // 292 and boundingHeight 219.
            int totalPictureBoxSpacing = pictureBoxSideSpacing * 2 + pictureBoxSeparationSpacing * (numberOfPictureBoxes - 1);
            int boundingWidth          = (int)Math.Round((double)(Width - totalPictureBoxSpacing) / numberOfPictureBoxes);
            int boundingHeight         = (int)Math.Round(boundingWidth * 3.0/4.0);

            // Continuing the example with Height 496, text box height 13, label height 20 and
            // scale 0.5: available is (int)231.5 = 231, which is at least 219, so the list height
            // becomes 496-24-20-219 = 233.
            int availableHeight = (int)((Height - dirSelectBox.Height - pictureBoxLabelHeight) * pictureBoxesToListViewHeightScale);

            int actualSeparationSpacing = pictureBoxSeparationSpacing;

            // When the 4:3 box is taller than the space available, width and height are shrunk by
            // the same factor, and the separation is recomputed so the narrower slots still span
            // the width.
            if (boundingHeight > availableHeight)
            {
              double scale = (double)availableHeight / boundingHeight;

              boundingHeight = (int)(scale * boundingHeight);
              boundingWidth  = (int)(scale * boundingWidth);

              if (numberOfPictureBoxes > 1)
              {
                actualSeparationSpacing = (int)Math.Round((double)(Width - pictureBoxSideSpacing * 2 - boundingWidth * numberOfPictureBoxes) / (numberOfPictureBoxes - 1));
              }
            }
            else
            {
              listViewThumbnails.Height = Height - dirBrowseButton.Height - pictureBoxLabelHeight - boundingHeight;
              labelMessage.Height = listViewThumbnails.Height;
            }

            int controlHeight  = 0;
            int controlWidth   = 0;

            int maxBoundingWidth  = 0;
            int maxBoundingHeight = 0;

            int controlTop  = 0;
            int controlLeft = 0;
            int labelTop    = 0;

            // An empty slot fills its box. A portrait photo is fitted to the box height, and any
            // other photo to the box width, each capped at the box. Example: a 3000x4000 photo in
            // a 292x219 box gets width round(219*0.75) = 164 and height 219.
            if (((PictureBoxPhotoInfo)control.Tag).photoHeight == 0 || ((PictureBoxPhotoInfo)control.Tag).photoWidth == 0)
            {
              controlWidth  = maxBoundingWidth = boundingWidth;
              controlHeight = maxBoundingHeight = boundingHeight;
            }
            else if (((PictureBoxPhotoInfo)control.Tag).photoHeight > ((PictureBoxPhotoInfo)control.Tag).photoWidth)
            {
              controlWidth = (int)Math.Round(boundingHeight * (((PictureBoxPhotoInfo)control.Tag).photoWidth / (double)((PictureBoxPhotoInfo)control.Tag).photoHeight));
              
              controlWidth = controlWidth > boundingWidth ? boundingWidth : controlWidth;

              controlHeight = boundingHeight;
            }
            else
            {
              controlWidth  = boundingWidth;
              controlHeight = (int)Math.Round(boundingWidth * (((PictureBoxPhotoInfo)control.Tag).photoHeight / (double)((PictureBoxPhotoInfo)control.Tag).photoWidth));

              controlHeight = controlHeight > boundingHeight ? boundingHeight : controlHeight;
            }

            maxBoundingWidth  = boundingWidth;
            // The box height used for placement, and the picture box height, are both one pixel
            // less than the computed values.
            maxBoundingHeight = boundingHeight - 1;

            control.Width  = controlWidth;
            control.Height = controlHeight - 1;

            // Top of the slot boxes: directory bar, then the list view, then one caption row.
            labelTop = dirBrowseButton.Height + listViewThumbnails.Height + pictureBoxLabelHeight;

            controlTop = labelTop + (int)Math.Round((maxBoundingHeight - controlHeight) / 2.0);

            if (numberOfPictureBoxes > 1)
            {
              // Slot photoNumber starts at side spacing plus photoNumber times (separation + box
              // width), and the photo is centered inside its box. In the example, slot 1 starts at
              // 10 + 312 = 322, and a 164-wide photo is shifted a further 64 pixels.
              controlLeft = pictureBoxSideSpacing + ((PictureBoxPhotoInfo)control.Tag).photoNumber * (actualSeparationSpacing + maxBoundingWidth);

              control.Left = controlLeft + (int)Math.Round((maxBoundingWidth - controlWidth) / 2.0);
            }
            else if (numberOfPictureBoxes == 1)
            {
              // A single slot is centered across the whole width.
              controlLeft = (int)Math.Round((Width - maxBoundingWidth) / 2.0);

              control.Left = controlLeft + (int)Math.Round((maxBoundingWidth - controlWidth) / 2.0);
            }

            control.Top = controlTop;

            Panel panelForPictureBox = null;

            foreach (Control innerControl in Controls)
            {
              if (innerControl is Panel && innerControl.Name == "panelForPictureBox" + ((PictureBoxPhotoInfo)control.Tag).photoNumber.ToString())
              {
                panelForPictureBox = (Panel)innerControl;
                break;
              }
            }

            // The backing panel covers the whole box, so the space around a photo that does not
            // fill it still accepts clicks and drops.
            if (panelForPictureBox != null)
            {
              panelForPictureBox.Width  = maxBoundingWidth;
              panelForPictureBox.Height = maxBoundingHeight;

              panelForPictureBox.Top  = labelTop;
              panelForPictureBox.Left = controlLeft;
            }

            Label labelForPictureBox  = null;

            foreach (Control innerControl in Controls)
            {
              if (innerControl is Label && innerControl.Name == "labelForPictureBox" + ((PictureBoxPhotoInfo)control.Tag).photoNumber.ToString())
              {
                labelForPictureBox = (Label)innerControl;
                break;
              }
            }

            if (labelForPictureBox != null)
            {
              labelForPictureBox.Width = maxBoundingWidth;
              // The caption sits in the row directly above its box.
              labelForPictureBox.Top   = labelTop - pictureBoxLabelHeight;
              labelForPictureBox.Left  = controlLeft;
            }
          }            
        }
      }
    }

    private void listViewThumbnails_MouseMove(object sender, MouseEventArgs e)
    {
      // Dragging with the left button starts a copy drag carrying the selected-items collection.
      // Its type name is the format that the drag handlers check.
      if (e.Button == MouseButtons.Left)
      {
        DoDragDrop(listViewThumbnails.SelectedItems, DragDropEffects.Copy);
      }
    }

    /// <summary>
    /// Clicking a slot while exactly one thumbnail is selected places that file. The selection is
    /// then cleared, so another click does not place it again.
    /// </summary>
    private void pictureBox_Click(object sender, System.EventArgs e)
    {
      if (listViewThumbnails.SelectedItems.Count == 1)
      {
        PictureBoxDisplayPhotoFromPath((PictureBox)sender, listViewThumbnails.SelectedItems[0].Tag.ToString());

        listViewThumbnails.SelectedItems.Clear();

        listViewThumbnails.Invalidate();
      }
    }

    private void pictureBoxSelectedJpg_DragEnter(object sender, DragEventArgs e)
    {
      // Only a list view item collection is accepted; for anything else the effect stays None and
      // the drop is refused.
      if (e.Data.GetDataPresent("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
      {
        e.Effect = DragDropEffects.Copy;
      }
    }

    private void pictureBoxSelectedJpg_DragDrop(object sender, DragEventArgs e)
    {
      // Only a drag of exactly one item places a photo; the item's Tag holds the full path.
      IList items = (IList)e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection");

      if (items != null)
      {
        if (items.Count == 1)
        {
          string path = ((ListViewItem)items[0]).Tag.ToString();

          PictureBoxDisplayPhotoFromPath((PictureBox)sender, path);
        }
      }
    }

    /// <summary>
    /// The panel's integer Tag rebuilds the name of its picture box, and the photo is placed there
    /// as if the box itself had been clicked.
    /// </summary>
    private void bgPanel_Click(object sender, System.EventArgs e)
    {
      if (listViewThumbnails.SelectedItems.Count == 1)
      {
        PictureBox pictureBox = null;

        foreach (Control control in Controls)
        {
          if (control is PictureBox && 
            (PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton &&
            control.Name == "pictureBox" + ((Panel)sender).Tag)
          {
            pictureBox = (PictureBox)control;
            break;
          }
        }
        PictureBoxDisplayPhotoFromPath(pictureBox, listViewThumbnails.SelectedItems[0].Tag.ToString());

        listViewThumbnails.SelectedItems.Clear();

        listViewThumbnails.Invalidate();
      }
    }

    private void bgPanelSelectedJpg_DragEnter(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
      {
        e.Effect = DragDropEffects.Copy;
      }
    }

    private void bgPanelSelectedJpg_DragDrop(object sender, DragEventArgs e)
    {
      IList items = (IList)e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection");

      if (items != null)
      {
        if (items.Count == 1)
        {
          string path = ((ListViewItem)items[0]).Tag.ToString();

          PictureBox pictureBox = null;

          foreach (Control control in Controls)
          {
            if (control is PictureBox && 
              (PictureBox)control != dirBrowseButton && (PictureBox)control != dirEntryButton &&
              control.Name == "pictureBox" + ((Panel)sender).Tag)
            {
              pictureBox = (PictureBox)control;
              break;
            }
          }
 
          PictureBoxDisplayPhotoFromPath(pictureBox, path);
        }
      }
    }

    /// <summary>
    /// The list view activates on a single click (set in InitializeComponent), so selecting a
    /// thumbnail raises PhotoHighlighted with its file name.
    /// </summary>
    private void listViewThumbnails_ItemActivate(object sender, System.EventArgs e)
    {
      if ((sender as ListView).SelectedItems.Count == 1)
      {
        string photoPath = (sender as ListView).SelectedItems[0].Tag.ToString();
        
        PhotoHighlightedEventArgs photoHighlightedEventArgs = new PhotoHighlightedEventArgs(Path.GetFileName(photoPath));

        if (photoHighlightedEventHandler != null)
        {
          photoHighlightedEventHandler(photoHighlightedEventArgs);
        }
      }
    }

    /// <summary>
    /// The event arguments are taken from the slot's Tag and its current Image, which may be the
    /// resampled copy.
    /// </summary>
    private void OnPhotoSelected(PictureBox pictureBox)
    {
      if (photoSelectedEventHandler != null)
      {
        PhotoSelectedEventArgs photoSelectedEventArgs = new PhotoSelectedEventArgs(((PictureBoxPhotoInfo)pictureBox.Tag).photoName,
          ((PictureBoxPhotoInfo)pictureBox.Tag).photoPath, pictureBox.Image, ((PictureBoxPhotoInfo)pictureBox.Tag).photoWidth,
          ((PictureBoxPhotoInfo)pictureBox.Tag).photoHeight);

        photoSelectedEventHandler(photoSelectedEventArgs);
      }
    }

    /// <summary>
    /// Per-slot state kept in a picture box's Tag. photoNumber matches the index suffix in the
    /// names of the box, panel and label; a width and height of 0 mean no photo; an empty photoPath
    /// means no file.
    /// </summary>
    internal class PictureBoxPhotoInfo
    {
      public int photoNumber;
      public string photoName;
      public string photoPath;
      public int photoWidth;
      public int photoHeight;
    }

    #region Translation IDs

    /// <summary>
    /// The names of these fields are the keys of translationMap. A new text key must be added here,
    /// or SetTranslationID will ignore it. The private constructor prevents instances.
    /// </summary>
    public class OBPhotoSelectorText
    {
      public const string CoronalFoto              = "CoronalFoto";
      public const string SagittalFoto             = "SagittalFoto";
      public const string Warning                  = "Warning";
      public const string Error                    = "Error";
      public const string InvalidImage             = "InvalidImage";
      public const string ValidatingPhoto          = "ValidatingPhoto";
      public const string ProblemInPhoto           = "ProblemInPhoto";
      public const string ProblemsInPhoto          = "ProblemsInPhoto";
      public const string PhotoCannotBeAccepted    = "PhotoCannotBeAccepted";
      public const string PhotoMayLeadToPoorResults = "PhotoMayLeadToPoorResults";
      public const string InvalidImageFile         = "InvalidImageFile";
      public const string FileFormatNotSupported   = "FileFormatNotSupported";
      public const string CameraNotSupported       = "CameraNotSupported";
      public const string PhotoResolutionIsLow     = "PhotoResolutionIsLow";
      public const string ZoomNotInTelephoto       = "ZoomNotInTelephoto";
      public const string PhotoIsDigitallyZoomed   = "PhotoIsDigitallyZoomed";
      public const string CameraTooCloseToSubject  = "CameraTooCloseToSubject";
      public const string NoBlackBackground        = "NoBlackBackground";

      public const string ClickToSelectDirectory   = "ClickToSelectDirectory";
      public const string NoJpgInFolder            = "NoJpgInFolder";
      public const string BrowseForPhotos          = "BrowseForPhotos";

      private OBPhotoSelectorText()
      {
      }
    }
    #endregion
    #region Component Designer generated code
    /// <summary>
    /// labelMessage has the same location and size as listViewThumbnails, and the code shows one or
    /// the other. obImager is set up here but not added to Controls; it is used only through its
    /// methods.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.obImager = new MELTAZA.ELNOREN.Forms.Controls.OBImager();
      this.listViewThumbnails = new System.Windows.Forms.ListView();
      this.imageListThumbnails = new System.Windows.Forms.ImageList(this.components);
      this.toolTipSelectFolder = new System.Windows.Forms.ToolTip(this.components);
      this.labelMessage = new System.Windows.Forms.Label();
      this.dirSelectBox = new MELTAZA.ELNOREN.Forms.Controls.DirectoriesBox();
      this.dirEntryButton = new System.Windows.Forms.PictureBox();
      this.dirBrowseButton = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.dirEntryButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dirBrowseButton)).BeginInit();
      this.SuspendLayout();
      // 
      // obImager
      // 
      this.obImager.Active = "";
      this.obImager.ActiveAlignmentTool = null;
      this.obImager.ActivePatch = null;
      this.obImager.ContourFilterAngle = 140;
      this.obImager.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.obImager.Location = new System.Drawing.Point(0, 0);
      this.obImager.MouseMode = MELTAZA.ELNOREN.Forms.Controls.OBImager.Mouse.modeZero;
      this.obImager.Name = "obImager";
      this.obImager.Patch3DRadialHeight = 10001;
      this.obImager.RefPieceLength = 10001;
      this.obImager.Size = new System.Drawing.Size(24, 24);
      this.obImager.TabIndex = 0;
      this.obImager.Visible = false;
      // 
      // listViewThumbnails
      // 
      this.listViewThumbnails.Activation = System.Windows.Forms.ItemActivation.OneClick;
      this.listViewThumbnails.Location = new System.Drawing.Point(0, 24);
      this.listViewThumbnails.MultiSelect = false;
      this.listViewThumbnails.Name = "listViewThumbnails";
      this.listViewThumbnails.Size = new System.Drawing.Size(624, 284);
      this.listViewThumbnails.TabIndex = 0;
      this.listViewThumbnails.UseCompatibleStateImageBehavior = false;
      this.listViewThumbnails.ItemActivate += new System.EventHandler(this.listViewThumbnails_ItemActivate);
      this.listViewThumbnails.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewThumbnails_MouseMove);
      // 
      // imageListThumbnails
      // 
      this.imageListThumbnails.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.imageListThumbnails.ImageSize = new System.Drawing.Size(16, 16);
      this.imageListThumbnails.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // labelMessage
      // 
      this.labelMessage.BackColor = System.Drawing.Color.White;
      this.labelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelMessage.ForeColor = System.Drawing.Color.DarkGray;
      this.labelMessage.Location = new System.Drawing.Point(0, 24);
      this.labelMessage.Name = "labelMessage";
      this.labelMessage.Size = new System.Drawing.Size(624, 284);
      this.labelMessage.TabIndex = 5;
      this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // dirSelectBox
      // 
      this.dirSelectBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
      this.dirSelectBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
      this.dirSelectBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(170)))), ((int)(((byte)(210)))));
      this.dirSelectBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.dirSelectBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.dirSelectBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
      this.dirSelectBox.Location = new System.Drawing.Point(3, 5);
      this.dirSelectBox.Name = "dirSelectBox";
      this.dirSelectBox.Size = new System.Drawing.Size(576, 13);
      this.dirSelectBox.TabIndex = 6;
      this.dirSelectBox.WordWrap = false;
      this.dirSelectBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dirSelectBox_KeyDown);
      // 
      // dirEntryButton
      // 
      this.dirEntryButton.Cursor = System.Windows.Forms.Cursors.Hand;
      this.dirEntryButton.Location = new System.Drawing.Point(576, 0);
      this.dirEntryButton.Name = "dirEntryButton";
      this.dirEntryButton.Size = new System.Drawing.Size(24, 24);
      this.dirEntryButton.TabIndex = 7;
      this.dirEntryButton.TabStop = false;
      this.dirEntryButton.Click += new System.EventHandler(this.dirEntryButton_Click);
      this.dirEntryButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dirEntryButton_MouseDown);
      this.dirEntryButton.MouseEnter += new System.EventHandler(this.dirEntryButton_MouseEnter);
      this.dirEntryButton.MouseLeave += new System.EventHandler(this.dirEntryButton_MouseLeave);
      // 
      // dirBrowseButton
      // 
      this.dirBrowseButton.Cursor = System.Windows.Forms.Cursors.Hand;
      this.dirBrowseButton.Location = new System.Drawing.Point(600, 0);
      this.dirBrowseButton.Name = "dirBrowseButton";
      this.dirBrowseButton.Size = new System.Drawing.Size(24, 24);
      this.dirBrowseButton.TabIndex = 8;
      this.dirBrowseButton.TabStop = false;
      this.dirBrowseButton.Click += new System.EventHandler(this.dirBrowseButton_Click);
      this.dirBrowseButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dirBrowseButton_MouseDown);
      this.dirBrowseButton.MouseEnter += new System.EventHandler(this.dirBrowseButton_MouseEnter);
      this.dirBrowseButton.MouseLeave += new System.EventHandler(this.dirBrowseButton_MouseLeave);
      // 
      // OBPhotoSelector
      // 
      this.Controls.Add(this.dirBrowseButton);
      this.Controls.Add(this.dirEntryButton);
      this.Controls.Add(this.labelMessage);
      this.Controls.Add(this.dirSelectBox);
      this.Controls.Add(this.listViewThumbnails);
      this.Name = "OBPhotoSelector";
      this.Size = new System.Drawing.Size(624, 496);
      ((System.ComponentModel.ISupportInitialize)(this.dirEntryButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dirBrowseButton)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Enter accepts the typed folder, with spaces trimmed. If the folder does not exist, the box
    /// goes back to the current directory and that folder is listed again; with no current
    /// directory nothing happens. Unlike SelectDirectory this does not set the kill flag, and the
    /// old worker stops through the current-thread check.
    /// </summary>
    private void dirSelectBox_KeyDown(object sender, KeyEventArgs e)
    {
      string entryText = String.Empty;

      if (e.KeyCode == Keys.Enter)
      {
        entryText = dirSelectBox.Text.Trim();

        if (Directory.Exists(entryText))
        {
          jpgDirectory = entryText;

          dirSelectBox.Text = entryText;
          dirSelectBox.SelectionLength = 0;
          dirSelectBox.SelectionStart = dirSelectBox.TextLength;

          listViewThumbnails.Focus();

          PopulateListView();
        }
        else
        {
          if (jpgDirectory != null && jpgDirectory != String.Empty)
          {
            dirSelectBox.Text = jpgDirectory;
            dirSelectBox.SelectionLength = 0;
            dirSelectBox.SelectionStart = dirSelectBox.TextLength;

            listViewThumbnails.Focus();

            PopulateListView();
          }
        }
      }
    }

    /// <summary>
    /// Shows the pressed icon. Nothing restores the normal icon on mouse-up; it returns when the
    /// pointer leaves.
    /// </summary>
    private void dirEntryButton_MouseDown(object sender, MouseEventArgs e)
    {
      SetDirEntryButtonIcon(true);
    }

    private void dirEntryButton_MouseLeave(object sender, EventArgs e)
    {
      SetDirEntryButtonIcon(false);
    }

    private void dirEntryButton_MouseEnter(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Same handling as pressing Enter in dirSelectBox.
    /// </summary>
    private void dirEntryButton_Click(object sender, EventArgs e)
    {
      string entryText = dirSelectBox.Text.Trim();

      if (Directory.Exists(entryText))
      {
        jpgDirectory = entryText;

        dirSelectBox.Text = entryText;
        dirSelectBox.SelectionLength = 0;
        dirSelectBox.SelectionStart = dirSelectBox.TextLength;

        listViewThumbnails.Focus();

        PopulateListView();
      }
      else
      {
        if (jpgDirectory != null && jpgDirectory != String.Empty)
        {
          dirSelectBox.Text = jpgDirectory;
          dirSelectBox.SelectionLength = 0;
          dirSelectBox.SelectionStart = dirSelectBox.TextLength;

          listViewThumbnails.Focus();

          PopulateListView();
        }
      }
    }

    private void dirBrowseButton_Click(object sender, EventArgs e)
    {
      SelectDirectory();
    }

    private void dirBrowseButton_MouseDown(object sender, MouseEventArgs e)
    {
      SetDirBrowseButtonIcon(true);
    }

    private void dirBrowseButton_MouseLeave(object sender, EventArgs e)
    {
      SetDirBrowseButtonIcon(false);
    }

    private void dirBrowseButton_MouseEnter(object sender, EventArgs e)
    {
      // The tooltip text is set again on each hover, so it follows the current translator.
      toolTipSelectFolder.SetToolTip(dirBrowseButton, GetTranslation("ClickToSelectDirectory"));
    }
    #region Cleanup
    /// <summary>
    /// imageListThumbnails and toolTipSelectFolder were created with the components container, so
    /// disposing components also disposes them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }

        if (toolTipSelectFolder != null)
        {
          toolTipSelectFolder.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion
}
}
