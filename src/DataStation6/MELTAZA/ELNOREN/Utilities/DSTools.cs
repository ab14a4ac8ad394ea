/*
 * Static helpers that find the application's root folder by walking up from the process base
 * directory, list a directory tree, and build MEF catalogs from such a list. GetAllSubDirectories
 * returns the list that both catalog builders take. Those builders can drop build-output folders
 * first. CreateDirectoryCatalogs hands each remaining folder to a DirectoryCatalog.
 * CreateAssemblyCatalogs loads each matching file itself and wraps every assembly that loads in an
 * AssemblyCatalog. No state is shared between the methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Utilities
{
    public class DSTools
    {
        /// <summary>
        /// Ok, this is the way we HAD to get this here.. and I don't want to talk about it.  Just
        /// know that it is highly dependent on the current project structure being set up correctly.
        /// Ideally, we should probably store this 'root path' somehow.. but we couldn't figure out a
        /// better way to get the data station 'root'
        /// </summary>
        /// <param name="dev"> if we're in dev mode, read the 'branch' directory instead</param>
        public static string GetOBRootPath(bool dev, bool appRoot)
        {
            string rootPath = "";
            // The walk always starts at the base directory of the current AppDomain. For a base
            // directory of Root\bin\Debug, the two Parent steps below yield Root.
            rootPath = AppDomain.CurrentDomain.BaseDirectory;
            var di = new DirectoryInfo(rootPath);
            if (di != null)
            {
                // Parent is null once the walk passes a drive root, so each step is guarded and
                // the null is caught by the final check.
                di = di.Parent;
            }
            if (di != null)
            {
                di = di.Parent;
            }
            // Dev mode climbs one extra level. appRoot is only looked at in dev mode.
            if (dev)
            {
                if (di != null)
                {
                    di = di.Parent;
                }
                if (appRoot)
                {
                    // The name test is exact and case-sensitive, so only a folder named precisely
                    // DS6Branch is skipped over.
                    if (di != null && di.Name == "DS6Branch")
                    {
                        di = di.Parent;
                    }
                }
            }

            if (di != null)
            {
                rootPath = di.FullName;
            }
            else
            {
                // rootPath still holds the base directory here, so the message reports where the
                // walk started, not where it failed.
                throw new Exception("Data Station directory structure is invalid.  Cannot set root path for " + rootPath);
            }

            return rootPath;
        }

        public static List<DirectoryInfo> GetAllSubDirectories(string rootDir, bool includeRoot)
        {
            var retVal = new List<DirectoryInfo>();
            var di = new DirectoryInfo(rootDir);

            // A missing root gives an empty list rather than an exception.
            if (di.Exists)
            {
                if (includeRoot)
                {
                    retVal.Add(di);
                }
                // The root, when included, comes first, followed by every descendant at any depth.
                retVal.AddRange(di.GetDirectories("*", SearchOption.AllDirectories));
            }

            return retVal;
        }

        public static List<DirectoryCatalog> CreateDirectoryCatalogs(List<DirectoryInfo> directories,
                                                                     bool stripOutUnwantedDevPaths)
        {
            var retVal = new List<DirectoryCatalog>();

            foreach (var di in directories)
            {
                bool addInCatalog = true;
                if (stripOutUnwantedDevPaths)
                {
                    // The obj and Debug tests also match deeper paths, so whole subtrees under
                    // them are excluded. Both tests are case-sensitive.
                    if (di.FullName.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar) ||
                        di.FullName.EndsWith(Path.DirectorySeparatorChar + "obj"))
                    {
                        addInCatalog = false;
                    }
                    // The bin, Properties and Themes tests only match the last path segment,
                    // ignoring case. A folder such as Plugins\bin\Release is still catalogued.
                    if (di.FullName.EndsWith(Path.DirectorySeparatorChar + "bin", StringComparison.OrdinalIgnoreCase))
                    {
                        addInCatalog = false;
                    }
                    if (di.FullName.EndsWith(Path.DirectorySeparatorChar + "Properties",
                                             StringComparison.OrdinalIgnoreCase))
                    {
                        addInCatalog = false;
                    }
                    if (di.FullName.EndsWith(Path.DirectorySeparatorChar + "Themes", StringComparison.OrdinalIgnoreCase))
                    {
                        addInCatalog = false;
                    }
                    if (di.FullName.Contains(Path.DirectorySeparatorChar + "Debug" + Path.DirectorySeparatorChar) ||
                        di.FullName.EndsWith(Path.DirectorySeparatorChar + "Debug"))
                    {
                        addInCatalog = false;
                    }
                }

                if (addInCatalog)
                {
                    // One catalog per surviving folder, so a nested folder's catalog is separate
                    // from its parent's.
                    var dc = new DirectoryCatalog(di.FullName);
                    retVal.Add(dc);
                }
            }

            return retVal;
        }

        public static List<AssemblyCatalog> CreateAssemblyCatalogs(List<DirectoryInfo> directories,
                                                                   bool stripOutUnwantedDevPaths,
                                                                   IList<string>  fileFilters = null)
        {
            var retVal = new List<AssemblyCatalog>();

            foreach (var di in directories)
            {
                bool addInCatalog = true;
                if (stripOutUnwantedDevPaths)
                {
                    // Same exclusions as CreateDirectoryCatalogs, except that Themes is not
                    // excluded and the bin and Properties tests here are case-sensitive.
                    if (di.FullName.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar) ||
                        di.FullName.EndsWith(Path.DirectorySeparatorChar + "obj"))
                    {
                        addInCatalog = false;
                    }
                    if (di.FullName.EndsWith(Path.DirectorySeparatorChar + "bin"))
                    {
                        addInCatalog = false;
                    }
                    if (di.FullName.EndsWith(Path.DirectorySeparatorChar + "Properties"))
                    {
                        addInCatalog = false;
                    }
                    if (di.FullName.Contains(Path.DirectorySeparatorChar + "Debug" + Path.DirectorySeparatorChar) ||
                        di.FullName.EndsWith(Path.DirectorySeparatorChar + "Debug"))
                    {
                        addInCatalog = false;
                    }
                }

                if (addInCatalog)
                {
                    // A null or empty filter list means every file. The replacement list is local,
                    // so the caller's list is not changed.
                    if (fileFilters == null || fileFilters.Count == 0)
                    {
                        fileFilters = new List<string>();
                        fileFilters.Add("*.*");
                    }

                    var fleInfos = new List<FileInfo>();
                    foreach (var fileFilter in fileFilters)
                    {
                        // Only files directly in this folder are read, because subfolders are
                        // expected to appear as their own entries in directories.
                        var files = di.GetFiles(fileFilter, SearchOption.TopDirectoryOnly);
                        fleInfos.AddRange(files);
                    }

                    foreach (var file in fleInfos)
                    {
                        Assembly assembly = null;
                        try
                        {
                            // Only BadImageFormatException is caught, so non-assembly files are
                            // skipped. Any other load failure propagates to the caller and ends
                            // the whole scan.
                            assembly = Assembly.LoadFile(file.FullName);
                        }
                        catch (BadImageFormatException)
                        {
                            // swallow the exception. If you try to load a bad assembly (.cs file), like a zero length file.. whatever
                            // not a big deal
                        }

                        if (assembly != null)
                        {
                            var ac = new AssemblyCatalog(assembly);
                            retVal.Add(ac);
                        }
                    }
                }
            }

            return retVal;
        }

        public static string ReverseString(string s)
        {
            // Null and empty input are returned as given. Otherwise chars are reversed in order,
            // e.g. "abc" becomes "cba".
            if (String.IsNullOrEmpty(s) == false)
            {
                char[] charsToReverse = s.ToCharArray();
                Array.Reverse(charsToReverse);
                return new string(charsToReverse);
            }
            return s;
        }
    }
}
