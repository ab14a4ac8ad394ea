using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using MELTAZA.Galmevia.MYOGRAPH;

namespace MELTAZA.Galmevia.ARCHIVE
{
    /// <summary>
    /// The names under which an editor keeps its EMG recordings in the job's data blob.
    /// </summary>
    public enum DataKey { Editor, EmgBuffer, GROUP, UserData, Version }

    /// <summary>
    /// One title line shown with a recording (the archive dialog's info box).
    /// </summary>
    public class TitleStr
    {
        public TitleStr(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; private set; }
        public string Value { get; private set; }
    }

    /// <summary>
    /// What an editor gives the EMG archive: its blob, its graph, the kind of archive work, its texts and
    /// data keys, and the hooks that add its own values on saving and printing.
    /// </summary>
    public interface IArchive
    {
        void SaveData();
        void Printing();
        IDataAccessible MyDataBlob { get; }
        OBMyoGraph MyoGraph { get; set; }
        ArchiveType ArchiveType { get; }
        string Translate(object sender, object key);
        string GetDataKey(DataKey key);
        string FileType { get; }
        void Saving(SAVE.EMGDialog saveDialog);
        HandSide HandSide { get; }
        bool TitleBar { get; }
        TitleStr[] Title();
        void Printing(PRINT.EMGDialog dlg, byte[] data);
    }

    /// <summary>
    /// Runs one archive dialog for an editor's graph: Export saves the graph's recording into the job
    /// blob under a name, Import lists the recordings of the blob and loads the chosen one into the
    /// graph, Print shows the print preview. The recordings of a group (GetDataKey(GROUP)) are kept as
    /// job values: the list of names, and per name the saved header, the EMG bytes, the file type,
    /// the time, the editor and the version. OK tells whether the dialog ended with OK.
    /// </summary>
    public class MyoArchive
    {
        private readonly IArchive archive;

        public MyoArchive(IArchive archive)
        {
            this.archive = archive;
            switch (archive.ArchiveType)
            {
                case ArchiveType.Export:
                case ArchiveType.Save:
                    OK = Save();
                    break;
                case ArchiveType.Import:
                case ArchiveType.Open:
                    OK = Open();
                    break;
                case ArchiveType.Print:
                    OK = Print();
                    break;
            }
        }

        public bool OK { get; private set; }

        private string Key(DataKey key, string name)
        {
            return archive.GetDataKey(DataKey.GROUP) + "." + archive.GetDataKey(key) + "." + name;
        }

        private string ListKey
        {
            get { return archive.GetDataKey(DataKey.GROUP) + ".Names"; }
        }

        /// <summary>
        /// The names of the recordings stored in the blob, in the order they were saved.
        /// </summary>
        public static List<string> Names(IDataAccessible blob, string listKey)
        {
            string names = blob.JobValueExists(listKey) ? blob.GetJobValue(listKey, "") as string : null;
            return string.IsNullOrEmpty(names) ? new List<string>() : new List<string>(names.Split('\n'));
        }

        private void SetNames(List<string> names)
        {
            archive.MyDataBlob.SetJobValue(ListKey, string.Join("\n", names.ToArray()), Category.Serialized, archive.GetDataKey(DataKey.Editor));
        }

        private void SetValue(DataKey key, string name, object value)
        {
            archive.MyDataBlob.SetJobValue(Key(key, name), value, Category.Serialized, archive.GetDataKey(DataKey.Editor));
        }

        private void AddTitle(FileDialog dlg)
        {
            if (archive.TitleBar)
                foreach (TitleStr title in archive.Title())
                    dlg.AddTitleItem(title.Title, title.Value);
        }

        private bool Save()
        {
            using (SAVE.EMGDialog dlg = new SAVE.EMGDialog(archive.TitleBar))
            {
                dlg.Translate += archive.Translate;
                dlg.SetHandSide(archive.HandSide);
                AddTitle(dlg);
                dlg.QueryItems += List;
                dlg.Saving += sender =>
                {
                    sender.SaveTitle();
                    archive.Saving(sender);
                };
                dlg.SaveData += (sender, header) =>
                {
                    string name = sender.ToString();
                    List<string> names = Names(archive.MyDataBlob, ListKey);
                    names.Add(name);
                    SetNames(names);
                    SetValue(DataKey.UserData, name, header);
                    SetValue(DataKey.EmgBuffer, name, archive.MyoGraph.EMGBuffer);
                    SetValue(DataKey.Editor, name, archive.FileType);
                    SetValue(DataKey.Version, name, DateTime.Now);
                    archive.SaveData();
                };
                dlg.Rename += Rename;
                dlg.Delete += Delete;
                return dlg.Open(archive.MyoGraph);
            }
        }

        private bool Open()
        {
            using (OPEN.EMGDialog dlg = new OPEN.EMGDialog(archive.TitleBar))
            {
                dlg.Translate += archive.Translate;
                dlg.QueryItems += List;
                dlg.Rename += Rename;
                dlg.Delete += Delete;
                return dlg.Open(archive.MyoGraph);
            }
        }

        private bool Print()
        {
            using (PRINT.EMGDialog dlg = new PRINT.EMGDialog())
            {
                dlg.Translate += archive.Translate;
                dlg.Printing += (sender, data) => archive.Printing(sender, data);
                bool ok = dlg.Open(archive.MyoGraph);
                if (ok)
                    archive.Printing();
                return ok;
            }
        }

        /// <summary>
        /// The dialog asks for the list (name null) or for one recording.
        /// </summary>
        private void List(FileDialog sender, string name)
        {
            IDataAccessible blob = archive.MyDataBlob;
            if (name == null)
            {
                foreach (string n in Names(blob, ListKey))
                    sender.SetListIem(n, blob.GetJobValue(Key(DataKey.Editor, n), "") as string, (DateTime)blob.GetJobValue(Key(DataKey.Version, n), DateTime.MinValue));
                return;
            }
            sender.SetHeader(blob.GetJobValue(Key(DataKey.UserData, name), null));
            sender.SetEMGBuffer(blob.GetJobValue(Key(DataKey.EmgBuffer, name), null) as byte[]);
        }

        private bool Rename(object sender, string oldName, string newName)
        {
            IDataAccessible blob = archive.MyDataBlob;
            List<string> names = Names(blob, ListKey);
            int index = names.IndexOf(oldName);
            if (index < 0)
                return false;
            foreach (DataKey key in new[] { DataKey.UserData, DataKey.EmgBuffer, DataKey.Editor, DataKey.Version })
            {
                SetValue(key, newName, blob.GetJobValue(Key(key, oldName), null));
                blob.DeleteJobValue(Key(key, oldName));
            }
            names[index] = newName;
            SetNames(names);
            return true;
        }

        private void Delete(object sender, string name)
        {
            IDataAccessible blob = archive.MyDataBlob;
            List<string> names = Names(blob, ListKey);
            if (!names.Remove(name))
                return;
            foreach (DataKey key in new[] { DataKey.UserData, DataKey.EmgBuffer, DataKey.Editor, DataKey.Version })
                blob.DeleteJobValue(Key(key, name));
            SetNames(names);
        }
    }
}
