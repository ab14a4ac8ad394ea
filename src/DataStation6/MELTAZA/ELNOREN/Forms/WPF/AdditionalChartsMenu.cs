/*
 * Fills a WPF menu with chart files found under a root folder. Files directly in the root become
 * items, and each non-empty subfolder becomes a submenu of its own files, one level deep. Files
 * are filtered by extension when filters were given. Each item keeps its full path in
 * CommandParameter, and a click passes that path to the overridable HandleMenuClick, which by
 * default opens the file with the shell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Editors;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public class AdditionalChartsMenu
    {
        public AdditionalChartsMenu()
        {
        }

        public AdditionalChartsMenu(string filters, string rootPath)
        {
            // Removes every dot, so ".xls;.csv" becomes the filters "xls" and "csv". These are
            // compared with file extensions, which are taken without their dot.
            filters = filters.Replace(".", "");
            _fileFilters = filters.Split(";".ToCharArray());

            // An existing folder is required. Otherwise the root stays empty and both populate
            // methods return without adding items.
            if (Directory.Exists(rootPath))
            {
                _rootChartPath = rootPath;
            }
        }

        public string GetRootPath()
        {
            return _rootChartPath;
        }

        public bool SetRootPath(string path)
        {
            if (Directory.Exists(path))
            {
                _rootChartPath = path;
                return true;
            }
            return false;
        }

        private string _rootChartPath = string.Empty;
        private string[] _fileFilters;

        public List<string> GetFolders(string path)
        {
            List<string> returnItems = new List<string>();

            foreach (string folder in Directory.GetDirectories(path))
            {
                returnItems.Add(folder);
            }

            return returnItems;
        }

        public List<string> GetFiles(string path)
        {
            List<string> returnItems = new List<string>();

            string[] files = Directory.GetFiles(path);

            // With the parameterless constructor there are no filters, so every file is returned.
            if (_fileFilters == null)
            {
                returnItems.AddRange(files);
                return returnItems;
            }

            
            foreach (string file in files)
            {
                string[] fileparts = file.Split(@".".ToCharArray());
                // The extension is the text after the last dot, compared case-sensitively. For
                // example, "report.v2.XLS" yields "XLS", which does not match the filter "xls".
                string extension = fileparts[fileparts.Count() - 1];

                if (_fileFilters.Contains(extension))
                {
                    returnItems.Add(file);
                }
            }

            return returnItems;
        }

        public void PopulateAdditionalChartsMnuWPF(MenuItem mnuAC)
        {
            if (string.IsNullOrEmpty(_rootChartPath))
                return;

            AddFoldersToMenu(mnuAC, _rootChartPath);

            AddFilesToMenu(mnuAC, _rootChartPath);
        }

        public void PopulateAdditionalChartsMnuWPFEditor(MergableMenuItem mmAC)
        {
            var mnuAC = mmAC as System.Windows.Controls.MenuItem;
            if (string.IsNullOrEmpty(_rootChartPath))
                return;

            AddFoldersToMenu(mnuAC, _rootChartPath);

            AddFilesToMenu(mnuAC, _rootChartPath);
        }

        private void AddFilesToMenu(MenuItem menuItemToAddTo, string path)
        {
            List<string> items = GetFiles(path);

            foreach (string item in items)
            {
                // The header shows the path relative to the folder being listed, while the full
                // path is kept in CommandParameter for the click handler.
                string itemNoRoot = item.Replace(path + @"\", "");
                MenuItem mnu = new MenuItem();
                mnu.Click += chart_Click;
                mnu.Header = itemNoRoot;
                mnu.CommandParameter = item;

                menuItemToAddTo.Items.Add(mnu);
            }
        }

        private void AddFoldersToMenu(MenuItem menuItemToAddTo, string path)
        {
            List<string> items = GetFolders(path);

            foreach (string item in items)
            {
                // Only folders holding at least one file of any type get a submenu. That submenu
                // may still end up empty after filtering, and deeper subfolders are not listed.
                if (Directory.GetFiles(item).Count() > 0)
                {
                    //Actual Full Path = item
                    //NoRoot - what we want to show the user at first
                    string itemNoRoot = item.Replace(path + @"\", "");

                    MenuItem mnu = new MenuItem();
                    mnu.Click += chart_Click;
                    mnu.Header = itemNoRoot;

                    //We are adding the submenu first so we can parse through each folder one at a time.
                    AddFilesToMenu(mnu, item);

                    menuItemToAddTo.Items.Add(mnu);
                }
            }
        }

        /// <summary>
        /// This is a virtual method that the inhereting class can write their own code to handle the menu click.
        /// </summary>
        /// <param name="mnuClicked"></param>
        public virtual void HandleMenuClick(string mnuClicked)
        {
            // Process.Start with a file path opens the file in whatever application the system
            // associates with it.
            System.Diagnostics.Process.Start(mnuClicked);
        }

        private void chart_Click(object sender, EventArgs e)
        {
            MenuItem mnu = (MenuItem)sender;
            string path = mnu.CommandParameter as string;

            // Click bubbles from a file item up through its folder item, whose CommandParameter is
            // unset. That folder handler returns here, so the file opens only once.
            if (string.IsNullOrEmpty(path))
                return;

            HandleMenuClick(path);
        }
    }
}
