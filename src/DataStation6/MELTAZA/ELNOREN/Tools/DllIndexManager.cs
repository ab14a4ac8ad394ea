using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Summary description for DllIndexer.
    /// </summary>
	public class DllIndexManager
	{

        #region private variables
        private string dllIndexFileName = null;
        private DllIndex indexer;
        private Thread myThread;
        private ThreadStart myThreadStart;
        private ReaderWriterLock myLock;
        private const string DLLINDEXFILENAME = "DllIndex";
        #endregion

        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="appSettings"></param>
        public DllIndexManager(IApplicationSettings appSettings, DirectoryInfo obRootDir, DirectoryInfo alternativeOBRootDir, IList<string> explicitDirectoriesToIncludeFromRoot = null)
        {
            // Only the IsExecuting getter takes this lock, and it takes only a reader lock.
            myLock = new ReaderWriterLock();

            indexer = new DllIndex();
            
            // Encryption is switched off for every instance and no machine setting can turn it on.
            indexer.DoEncrypt = false;
            indexer.ExplicitDirectoriesToIncludeFromRoot = explicitDirectoriesToIncludeFromRoot;
            indexer.RootPath = DllIndexRootPath(obRootDir);
            if (alternativeOBRootDir != null)
            {
                indexer.AlternativeRootPath = DllIndexRootPath(alternativeOBRootDir);
            }
            // The process id in the name lets each running process keep its own index file, for
            // example DllIndex4120.xml for process 4120.
            dllIndexFileName = DllIndexFilename(appSettings);
            
            indexer.IndexFileName = dllIndexFileName;

            // Each option defaults to false when the machine setting is absent.
            indexer.WriteIndexToFile = appSettings.GetMachineSettingBoolean("WriteIndexToFile", false);
            indexer.UseSessionCache = appSettings.GetMachineSettingBoolean("UseSessionCache", false);
            indexer.UseExclusions = appSettings.GetMachineSettingBoolean("UseExclusions", false);
            indexer.UseLatestDllVersion = appSettings.GetMachineSettingBoolean("UseLatestDll", false);

            // Every thread started later runs the same DoIndex delegate on the same indexer
            // instance.
            myThreadStart = new ThreadStart(indexer.DoIndex);
        }
        #endregion

        #region long running methods
        /// <summary>
        /// starts the dll indexer
        /// </summary>
        public void StartIndexer()
        {
            // A second call while a thread reference is held does nothing, so only one indexing
            // thread runs at a time.
            if (myThread == null)
            {
                myThread = new Thread(myThreadStart);
                // As a background thread it does not keep the process alive on exit.
                myThread.IsBackground = true;
                myThread.Start();
            }
        }

        /// <summary>
        /// stop the indexer thread which will also remove the thread reference
        /// </summary>
        public void StopIndexer()
        {
            // try and join
            if (myThread != null)
            {
                // Waits at most one second before falling back to Abort.
                myThread.Join(1000);

                // abort if thread still exists
                if (myThread.IsAlive)
                    Abort();

                myThread = null;
            }
        }

        /// <summary>
        /// force the indexer thread to stop and remove the thread reference
        /// </summary>
        public void Abort()
        {
            if (myThread != null)
                myThread.Abort();

            // Clearing the reference lets StartIndexer create a new thread on its next call.
            myThread = null;
        }
        #endregion
        
        #region public properties
        /// <summary>
        /// is there a thread currently running
        /// </summary>
        public bool IsExecuting
        {
            get
            {
                bool _IsExecuting = false;

				// The reference is checked and read under the monitor so the check and the IsAlive
				// read stay together.
				lock (this) 
				{				
					if (myThread != null)
					{
						// Throws ApplicationException if the reader lock is not granted within
						// 10000 milliseconds.
						myLock.AcquireReaderLock(10000); // 10 seconds timeout
						_IsExecuting = myThread.IsAlive;
						myLock.ReleaseLock();
					}
				}
            
                // False whenever no thread reference is held, even if DoIndex never ran.
                return _IsExecuting;
            }
        }
        /// <summary>
        /// the real dll indexer which we decorate in this class
        /// </summary>
        public DllIndex DllIndexer
        {
            get
            {
                return indexer;
            }
        }
        /// <summary>
        /// Deletes the index file
        /// </summary>
        public void DeleteIndexfile() 
        {
            // A null or empty name skips the delete entirely.
            if (DllIndexFileName != null && DllIndexFileName.Length > 0) 
            {
                //  delete the file if it exists
                if(System.IO.File.Exists(DllIndexFileName)) 
                {
                    try 
                    {
                        System.IO.File.Delete(DllIndexFileName);
                    } 
                    catch(Exception exc) 
                    {
                        // A failed delete is only written to the console and the caller is not
                        // told.
                        Console.WriteLine(exc.Message);
                    }
                }
            }
        }
        /// <summary>
        /// removes all elements from the session index
        /// </summary>
        public void ClearSessionCache()
        {
            if(DllIndexer != null)
            {
                DllIndexer.ClearSessionCache();
            }
        }
        /// <summary>
        /// get the file name which was last used to write the index file
        /// </summary>
        public string DllIndexFileName
        {
            get
            {
                return dllIndexFileName;
            }
        }

        #endregion

        #region helper methods
        private static string DllIndexRootPath(DirectoryInfo obRootDir)
        {
            return obRootDir.FullName;
        }

        private static string DllIndexFilename(IApplicationSettings appSettings)
        {
            int myProcessID = ProcessID();

            // The number is formatted with the invariant culture so the name does not change with
            // regional settings.
            string dllIndexFilename = DLLINDEXFILENAME
                                     + myProcessID.ToString(CultureInfo.InvariantCulture)
                                     + ".xml";

            // The file lives in the current user's folder taken from the application settings.
            return Path.Combine(appSettings.PathCurrentUser, dllIndexFilename);
        }

        /// <summary>
        /// returns process ID
        /// </summary>
        /// <returns></returns>
        private static int ProcessID()
        {
           return Process.GetCurrentProcess().Id;
        }
        #endregion

    }

}
