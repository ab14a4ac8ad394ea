/*
 * Drives the photo selector in a real form, and the offline settings store of the elbow editor.
 * PhotoSelectorTests writes four image files to a temporary folder, waits for their thumbnails and
 * simulates drops onto the picture slots. A timer answers the modal message boxes and records
 * their text, and since every translated text is T plus its id, the assertions see which messages
 * were shown. ElbowSoftOfflineDataTests builds a chain of items ending in a job in a fresh
 * InformationManager. It saves and loads DynamicArmSettings through the OfflineData type, reached
 * by reflection, with fake IOfflineData editors in place of the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ElbowSoft;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder, form and
    /// selector, and Dispose removes them.
    /// </summary>
    public class PhotoSelectorTests : IDisposable
    {
        readonly string Folder = MakePhotos();
        readonly Form form = new Form { Width = 700, Height = 640 };
        readonly OBPhotoSelector selector = new OBPhotoSelector { Dock = DockStyle.Fill };
        readonly List<PhotoSelectedEventArgs> selected = new List<PhotoSelectedEventArgs>();
        /// <summary>
        /// Every message box that Drop has seen, stored as its title, a colon and its text.
        /// </summary>
        readonly List<string> boxes = new List<string>();

        // an EXIF segment naming the camera, with focal length, digital zoom and the lens's longest focal length (mm x 10)
        static byte[] Exif(int focal, int zoom, int tele)
        {
            var tiff = new MemoryStream();
            var w = new BinaryWriter(tiff);
            byte[] make = Encoding.ASCII.GetBytes("Acme\0\0"), model = Encoding.ASCII.GetBytes("Cam 1\0");
            w.Write(new byte[] { 0x49, 0x49, 0x2A, 0 }); w.Write(8);
            // The header puts the first directory at offset 8, and its three 12-byte entries make
            // it 2 + 36 + 4 = 42 bytes long. Its data therefore starts at 50: the 6-byte make at
            // 50, the 6-byte model at 56, and the second directory at 62.
            w.Write((short)3);
            w.Write((short)0x10F); w.Write((short)2); w.Write(make.Length); w.Write(50);
            w.Write((short)0x110); w.Write((short)2); w.Write(model.Length); w.Write(56);
            w.Write((ushort)0x8769); w.Write((short)4); w.Write(1); w.Write(62);
            w.Write(0); w.Write(make); w.Write(model);
            // The second directory also has three entries, so it ends at 62 + 42 = 104; its
            // entries point at 104, 112 and 120.
            w.Write((short)3);
            w.Write((ushort)0x920A); w.Write((short)5); w.Write(1); w.Write(104);
            w.Write((ushort)0xA404); w.Write((short)5); w.Write(1); w.Write(112);
            w.Write((ushort)0xA432); w.Write((short)5); w.Write(4); w.Write(120);
            w.Write(0);
            // Each value is a numerator over 10, so each fraction takes 8 bytes: focal at 104,
            // zoom at 112, and four fractions from 120, where tele is the second. Exif(174, 0,
            // 174) gives a focal length of 17.4 and a tele of 17.4.
            foreach (int v in new[] { focal, 10, zoom, 10, 58, 10, tele, 10, 28, 10, 48, 10 }) w.Write(v);
            byte[] body = tiff.ToArray();
            // The segment length counts its own two length bytes and the six bytes of Exif\0\0,
            // but not the two bytes before them, hence 8 plus the body.
            int length = 8 + body.Length;
            var segment = new MemoryStream();
            segment.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
            segment.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
            segment.Write(body, 0, body.Length);
            return segment.ToArray();
        }

        // a subject in front of a black background that fills the given share of the photo
        static Bitmap Photo(int width, int height, double black)
        {
            var photo = new Bitmap(width, height);
            using (var g = Graphics.FromImage(photo))
            {
                g.Clear(Color.Black);
                // Only the top rows are filled: Photo(2000, 1500, 0.6) fills (int)(1500 × 0.4) =
                // 600 rows and leaves the lower 900 black.
                g.FillRectangle(Brushes.Bisque, 0, 0, width, (int)(height * (1 - black)));
            }
            return photo;
        }

        static void Jpeg(string path, Bitmap photo, byte[] exif)
        {
            var stream = new MemoryStream();
            photo.Save(stream, ImageFormat.Jpeg);
            byte[] jpeg = stream.ToArray();
            using (var file = File.Create(path))
            {
                // The camera segment is placed right after the first two bytes of the encoded
                // JPEG, ahead of all the encoder's own segments.
                file.Write(jpeg, 0, 2);
                file.Write(exif, 0, exif.Length);
                file.Write(jpeg, 2, jpeg.Length - 2);
            }
        }

        static string MakePhotos()
        {
            string folder = Path.Combine(Path.GetTempPath(), "photos-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // good.jpg is large, 60% black and taken at the longest focal length. small.jpg
            // differs from it only in size. wide.jpg has 10% background, a focal length of 5.8 and
            // a zoom of 2.0.
            Jpeg(Path.Combine(folder, "good.jpg"), Photo(2000, 1500, 0.6), Exif(174, 0, 174));
            Jpeg(Path.Combine(folder, "small.jpg"), Photo(800, 600, 0.6), Exif(174, 0, 174));
            Jpeg(Path.Combine(folder, "wide.jpg"), Photo(2000, 1500, 0.1), Exif(58, 20, 174));
            // a PNG under a JPEG name
            Photo(2000, 1500, 0.6).Save(Path.Combine(folder, "wrong.jpg"), ImageFormat.Png);
            return folder;
        }

        public PhotoSelectorTests()
        {
            var translator = new DummyZalmeZa { CurrentLanguage = "en" };
            // Each text id the tests look for reads as T plus the id, so a message box shows as a
            // list of ids. 31005 also keeps a {0} slot, so a formatted text still starts with its
            // id.
            foreach (int id in new[] { 31013, 32010, 31016, 31017, 32011, 31018, 32003, 32006, 31008, 31003, 31004 })
                translator.SetDummyText(id, "en", "T" + id);
            translator.SetDummyText(31005, "en", "T31005 {0}");
            selector.SetTranslator(translator);
            selector.PhotoSelected += e => selected.Add(e);
            form.Controls.Add(selector);
            form.Show();
            selector.JpgDirectory = Folder;
            selector.Initialize(new[] { OBPhotoSelector.CoronalFotoName, OBPhotoSelector.SagittalFotoName }, new[] { 1, 2 }, 10, 20, 20, 0.5);
            // Thumbnails are made on a private thread, found here by reflection. The form's
            // messages keep being handled until that thread ends, so the list is complete before
            // any test runs.
            var thumbnails = (System.Threading.Thread)typeof(OBPhotoSelector).GetField("threadCreateThumbnails", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(selector);
            while (thumbnails.IsAlive)
                Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(Folder, true);
        }

        // drags the listed photo onto a slot; message boxes are answered with the given button
        void Drop(string file, int slot, string answer = "OK")
        {
            // Selecting only the named item makes it the one item carried by the drag data built
            // from SelectedItems below.
            var list = (ListView)selector.Controls["listViewThumbnails"];
            foreach (ListViewItem item in list.Items)
                item.Selected = item.Text == file;
            // The drop handler shows its message boxes modally, so the call below does not return
            // while one is open; this WinForms timer ticks inside the box's message loop and
            // answers it.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The open forms are copied first, because clicking a button closes a box and
                // changes Application.OpenForms while it is being read.
                foreach (Form box in new ArrayList(Application.OpenForms))
                {
                    if (box == form || !box.Visible) continue;
                    // The box's message is read from its private msgbox_text field; its Text is
                    // only the title.
                    boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    foreach (Control button in box.Controls)
                        if (button.Text == answer || button.Text == "OK") { ((Button)button).PerformClick(); break; }
                }
            };
            timer.Start();
            var drop = new DragEventArgs(new DataObject(list.SelectedItems), 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy);
            // OnDragDrop is protected, so it is invoked by reflection on the slot's picture box,
            // pictureBox0 or pictureBox1.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(selector.Controls["pictureBox" + slot], new object[] { drop });
            // The timer is disposed as soon as the drop returns, so it answers no box raised
            // later.
            timer.Dispose();
        }

        [Fact]
        public void PhotoSelectorBrowsesTheFolderAndTakesAGoodPhotoDroppedIntoASlot()
        {
            // There are four items, one for each file written, wrong.jpg included.
            Assert.Equal(4, ((ListView)selector.Controls["listViewThumbnails"]).Items.Count);
            Drop("good.jpg", 0);
            // good.jpg passes without any message box, and slot 0 is the first name given to
            // Initialize, the coronal one.
            Assert.Empty(boxes);
            var e = Assert.Single(selected);
            Assert.Equal(OBPhotoSelector.CoronalFotoName, e.photoName);
            Assert.Equal(Path.Combine(Folder, "good.jpg"), e.photoPath);
            // The event reports the size of the file itself, 2000 by 1500.
            Assert.Equal(2000, e.photoWidth);
            Assert.Equal(1500, e.photoHeight);
            Assert.Equal(e.photoPath, selector.PathForPhoto(OBPhotoSelector.CoronalFotoName));
        }

        [Fact]
        public void PhotoSelectorRefusesAPhotoOfAnotherFormatWithoutCameraData()
        {
            Drop("wrong.jpg", 0);
            var box = Assert.Single(boxes);
            // The refusal is one box titled T32010 that begins with T31017, names T32003 and
            // T32006, and ends with T32011. The slot stays empty, so PathForPhoto gives an empty
            // string.
            Assert.StartsWith("T32010: T31017:", box);
            Assert.Contains("T32003", box);
            Assert.Contains("T32006", box);
            Assert.EndsWith("T32011", box);
            Assert.Empty(selected);
            Assert.Equal("", selector.PathForPhoto(OBPhotoSelector.CoronalFotoName));
        }

        [Fact]
        public void PhotoSelectorWarnsOfALowResolutionAndTakesThePhotoOnlyOnYes()
        {
            // Answering No leaves the slot empty and raises no event. The second drop, answered
            // Yes, takes the photo, so two boxes are seen in all.
            Drop("small.jpg", 1, "No");
            Assert.Empty(selected);
            Drop("small.jpg", 1, "Yes");
            Assert.Equal(2, boxes.Count);
            // The box answered Yes carries T31008, which the zoom test below must not see for a
            // full-size photo.
            Assert.StartsWith("T31013: T31016:", boxes[1]);
            Assert.Contains("T31008", boxes[1]);
            Assert.EndsWith("T31018", boxes[1]);
            Assert.Equal(800, Assert.Single(selected).photoWidth);
            // Slot 1 is the second name given to Initialize, the sagittal one.
            Assert.EndsWith("small.jpg", selector.PathForPhoto(OBPhotoSelector.SagittalFotoName));
        }

        [Fact]
        public void PhotoSelectorListsZoomAndBackgroundProblems()
        {
            // wide.jpg has the full size but little background and a zoom, and its box lists
            // T31003, T31004 and the formatted T31005; answering No takes nothing.
            Drop("wide.jpg", 0, "No");
            var box = Assert.Single(boxes);
            Assert.StartsWith("T31013: T31017:", box);
            Assert.Contains("T31003", box);
            Assert.Contains("T31004", box);
            Assert.Contains("T31005", box);
            Assert.DoesNotContain("T31008", box);
        }

        [Fact]
        public void PhotoSelectorSetPhotoTakesAPathOutOfTheOtherSlot()
        {
            string path = Path.Combine(Folder, "good.jpg");
            using (var photo = new Bitmap(path))
            {
                selector.SetPhoto(OBPhotoSelector.CoronalFotoName, photo, path);
                Assert.Equal(path, selector.PathForPhoto(OBPhotoSelector.CoronalFotoName));
                // The stored image is 1600 wide, not the 2000 of the file.
                Assert.Equal(1600, selector.GetPhoto(OBPhotoSelector.CoronalFotoName).Width);
                // Giving the same path to the other slot moves it there: the coronal slot loses
                // both its path and its image.
                selector.SetPhoto(OBPhotoSelector.SagittalFotoName, photo, path);
            }
            Assert.Equal(path, selector.PathForPhoto(OBPhotoSelector.SagittalFotoName));
            Assert.Equal("", selector.PathForPhoto(OBPhotoSelector.CoronalFotoName));
            Assert.Null(selector.GetPhoto(OBPhotoSelector.CoronalFotoName));
            // the emptied slot is reported before the filled one
            Assert.Equal(new[] { "CoronalFoto:1500", "CoronalFoto:0", "SagittalFoto:1500" },
                selected.ConvertAll(e => e.photoName + ":" + e.photoHeight).ToArray());
        }
    }

    /// <summary>
    /// Put in the same collection as the calendar tests, so xUnit does not run them in parallel
    /// with other tests that use InformationManager.
    /// </summary>
    [Collection("InformationManager")]
    public class ElbowSoftOfflineDataTests
    {
        /// <summary>
        /// A fake editor: TransferUIvalues2OfflineData hands over Shown, or returns false when
        /// nothing is shown. Loaded values land in Shown, and log lines are kept for checking.
        /// </summary>
        class Editor : IOfflineData
        {
            public IDataAccessible Blob;
            public DynamicArmSettings Shown;
            public List<string> Lines = new List<string>();
            public IDataAccessible MyDataBlobEx { get { return Blob; } }
            public bool TransferUIvalues2OfflineData(ref DynamicArmSettings oSettings)
            {
                if (Shown == null) return false;
                oSettings = Shown;
                return true;
            }
            public void TransferOfflineData2UIvalues(DynamicArmSettings oSettings) { Shown = oSettings; }
            public bool LogEnabled { get { return true; } }
            public void Log(string strMsg) { Lines.Add(strMsg); }
        }

        /// <summary>
        /// OfflineData is looked up by name in the editor assembly and built with the editor as its
        /// only constructor argument.
        /// </summary>
        static object OfflineData(Editor editor)
        {
            return Activator.CreateInstance(typeof(DynamicArmSettings).Assembly.GetType("MELTAZA.ELNOREN.Editors.OfflineData"), editor);
        }

        /// <summary>
        /// Invokes a public method with no parameters by name and returns its bool result.
        /// </summary>
        static bool Call(object offlineData, string method)
        {
            return (bool)offlineData.GetType().GetMethod(method).Invoke(offlineData, null);
        }

        static DataBlobProxy JobBlob(IInformationManager im, IInformationItem job)
        {
            // Initialise and UpdateFromInformationManager must both succeed before the proxy is
            // used; each call gives a separate proxy over the same job.
            var proxy = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(proxy.Initialise());
            Assert.True(proxy.UpdateFromInformationManager());
            return proxy;
        }

        /// <summary>
        /// Builds Sites, Company, Patient, Device and Job, each under the one before, and returns
        /// the job that the blob is bound to.
        /// </summary>
        static IInformationItem Job(IInformationManager im)
        {
            var sites = im.AddItem(null, "Sites", "Sites");
            var company = im.AddItem(sites, "C1", "Company");
            var patient = im.AddItem(company, "P1", "Patient");
            var device = im.AddItem(patient, "D1", "Device");
            return im.AddItem(device, "J1", "Job");
        }

        [Fact]
        public void OfflineSettingsAreSavedIntoTheJobBlobAndReadBack()
        {
            var im = InformationManager.GetNewInstance();
            var job = Job(im);
            var settings = new DynamicArmSettings();
            settings._sOffDat.s._nControlProgramElbow = 3;
            settings._sOffDat.s.byElbowSpeed = 200;
            settings._sOffDat.s.nBoostHandCH2 = -7;
            settings._sOffDat.s.bEleOptRightSide = true;
            settings._sOffDat.s.byThresh4ChCh2 = 45;
            settings._sOffDat._strBluetoothID = "00:11:22";
            settings._sOffDat._nStdProgramNo = 4;
            var writer = new Editor { Blob = JobBlob(im, job), Shown = settings };
            // Saving takes the values from the editor's Shown, writes them into the proxy and logs
            // the success.
            Assert.True(Call(OfflineData(writer), "OfflineData_SaveToDataBlob"));
            Assert.Contains("Saving offline data to the Data Station DB SUCCEEDED", writer.Lines);
            // UpdateInformationManager writes the proxy's values back into the manager, so the
            // separate proxy built below can read them.
            Assert.True(((DataBlobProxy)writer.Blob).UpdateInformationManager());

            var reader = new Editor { Blob = JobBlob(im, job) };
            object offlineData = OfflineData(reader);
            Assert.True(Call(offlineData, "OfflineData_LoadFromDataBlob"));
            Assert.True((bool)offlineData.GetType().GetProperty("OfflineDataAvailable").GetValue(offlineData));
            sSettingsEx read = reader.Shown._sOffDat;
            Assert.Equal(3, read.s._nControlProgramElbow);
            // The writer never set _nHandProgramNo, and it reads back as -1.
            Assert.Equal(-1, read.s._nHandProgramNo);
            Assert.Equal((byte)200, read.s.byElbowSpeed);
            Assert.Equal(-7, read.s.nBoostHandCH2);
            Assert.True(read.s.bEleOptRightSide);
            Assert.Equal((byte)45, read.s.byThresh4ChCh2);
            Assert.Equal("00:11:22", read._strBluetoothID);
            Assert.Equal(4, read._nStdProgramNo);
        }

        [Fact]
        public void OfflineDataIsNotTakenFromAJobWithoutItOrWithAValueOfAnotherType()
        {
            var im = InformationManager.GetNewInstance();
            var blob = JobBlob(im, Job(im));
            var editor = new Editor { Blob = blob };
            // nothing to save when the editor gives no values
            Assert.False(Call(OfflineData(editor), "OfflineData_SaveToDataBlob"));
            Assert.False(Call(OfflineData(editor), "OfflineData_LoadFromDataBlob"));
            Assert.Contains("Yet no offline data available for the current job.", editor.Lines);

            editor.Shown = new DynamicArmSettings();
            Assert.True(Call(OfflineData(editor), "OfflineData_SaveToDataBlob"));
            // Where the save stored the speed as a byte, as the first test reads it, an int 200 is
            // put instead, and the load then fails rather than take it.
            blob.SetJobValue("ESOffDat_SPEEDELB", 200, Category.Device, "EdElbBASE");
            editor.Shown = null;
            object offlineData = OfflineData(editor);
            Assert.False(Call(offlineData, "OfflineData_LoadFromDataBlob"));
            Assert.False((bool)offlineData.GetType().GetProperty("OfflineDataAvailable").GetValue(offlineData));
            // The failed load passes nothing to the editor, so Shown stays null.
            Assert.Null(editor.Shown);
        }

        // an editor whose value-changed handler saves while loaded values are being shown
        class SavingEditor : IOfflineData
        {
            public IDataAccessible Blob;
            public object OfflineData;
            public bool? SavedWhileShown;
            public IDataAccessible MyDataBlobEx { get { return Blob; } }
            /// <summary>
            /// Any save by this editor would write new default settings over the speed of 200
            /// stored before.
            /// </summary>
            public bool TransferUIvalues2OfflineData(ref DynamicArmSettings oSettings) { oSettings = new DynamicArmSettings(); return true; }
            /// <summary>
            /// Saves from inside the load, while the loaded values are being shown, and records
            /// whether that save succeeded.
            /// </summary>
            public void TransferOfflineData2UIvalues(DynamicArmSettings oSettings) { SavedWhileShown = Call(OfflineData, "OfflineData_SaveToDataBlob"); }
            public bool LogEnabled { get { return false; } }
            public void Log(string strMsg) { }
        }

        [Fact]
        public void ValuesBeingShownByALoadAreNotSavedBack()
        {
            var im = InformationManager.GetNewInstance();
            var blob = JobBlob(im, Job(im));
            var settings = new DynamicArmSettings();
            settings._sOffDat.s.byElbowSpeed = 200;
            Assert.True(Call(OfflineData(new Editor { Blob = blob, Shown = settings }), "OfflineData_SaveToDataBlob"));

            var editor = new SavingEditor { Blob = blob };
            // The editor keeps the very OfflineData object that loads it, so its callback saves
            // through that same object.
            editor.OfflineData = Activator.CreateInstance(typeof(DynamicArmSettings).Assembly.GetType("MELTAZA.ELNOREN.Editors.OfflineData"), editor);
            Assert.True(Call(editor.OfflineData, "OfflineData_LoadFromDataBlob"));
            // The save made during the load returns false, and the stored speed is still the byte
            // 200.
            Assert.False(editor.SavedWhileShown);
            Assert.Equal((byte)200, blob.GetJobValue("ESOffDat_SPEEDELB"));
        }
    }
}
