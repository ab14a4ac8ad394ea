/*
 * Keeps one shared application log under a fixed file name, appended to across runs and flushed by
 * a timer. Callers reach it through LogFile or GetStdLogFile, which create the instance on first
 * use. Close shuts the writer, trims the file to its size limit and clears the shared reference,
 * so the next access opens the file again. Delete closes the log and then removes the file.
 */
using System;
using System.Text;
using MELTAZA.Galmevia.MelriRex.Common;
using System.Windows.Forms;
using System.IO;

namespace MELTAZA.Galmevia.MelriRex.Common
{
	public class StdLogFile : LogFile
	{
		private const string STD_FILE_NAME = "MelriRexLog.log";
		/// <summary>
		/// Despite the name, this is a byte count: 5 * 1024 * 1024 = 5242880.
		/// </summary>
		private const int STD_LOG_FILE_SIZE_KB = (5 * 1024 * 1024); // 5MB  
        private Timer flushTimer;

        private static StdLogFile stdLogFile = null;

		private StdLogFile(string fname)
		{
            try
            {
                if (this.IsLoggingActivated)
                {
                    this.filename = this.GetLogFilePath() + "\\" + STD_FILE_NAME;
                    // Append mode keeps the entries of earlier runs and earlier instances.
                    this.stream = new FileStream(this.filename, FileMode.Append);
                    this.writer = new StreamWriter(this.stream);

                    // This is a Windows Forms timer, so ticks arrive on the UI thread only while a
                    // message loop runs.
                    this.flushTimer = new Timer();
                    this.flushTimer.Interval = 5000;
                    this.flushTimer.Tick += new EventHandler(flushTimer_Tick);
                    this.flushTimer.Enabled = true;
                }
                else 
                {
                    this.stream = null;
                    this.writer = null;
                }
            }
            catch (UnauthorizedAccessException)
            {
                this.stream = null;
                this.writer = null;
            }
            catch (IOException)
            {
                this.stream = null;
                this.writer = null;
            }
		}

        private void flushTimer_Tick(object sender, EventArgs e)
        {
            // Flushes whichever instance is current; after Close has cleared it, ticks do nothing.
            if (stdLogFile != null)
            {
              stdLogFile.Flush();
            }
        }

		public static StdLogFile LogFile
		{
			get
			{
                	return GetStdLogFile();
        }
		}

		public static StdLogFile GetStdLogFile()
		{
			// Created lazily; after Close has cleared the reference, the next access builds a
			// fresh instance on the same file.
			if (stdLogFile == null)
			{
				stdLogFile = new StdLogFile(STD_FILE_NAME);
			}

                    return(stdLogFile);
		}

		public new void Close()
		{
			lock (this)
			{
				base.Close();
				// Trimming runs after the writer is closed, so the file can be opened again for
				// rewriting.
				this.LimitFileSize(this.filename);
				stdLogFile = null;
			}
		}

		public void Delete()
		{
			lock (this)
			{
				// When logging was off, filename stays null and nothing is deleted.
				if (this.filename != null)
				{
					// Close takes the same lock again, which is allowed on the same thread.
					Close();
					FileInfo fInfo = new FileInfo(this.filename);
					if (fInfo != null)
					{
						fInfo.Delete();
					}
				}
			}
		}

        public new void Dispose()
        {
            Close();
        }

		protected void LimitFileSize(string fname)
		{
			if (fname != null)
			{
				FileInfo fInfo = new FileInfo(this.filename);
				// Example: a file of 6 MB (6291456 bytes) has its first 1048576 bytes dropped and
				// keeps the last 5242880.
				if (fInfo.Length > STD_LOG_FILE_SIZE_KB)
				{
					try
					{
						FileStream oldStream = new FileStream(this.filename, FileMode.Open);
						TextReader oldReader = new StreamReader(oldStream);
						// The text is read whole and re-encoded as ASCII before the tail is cut.
						byte[] data = Encoding.ASCII.GetBytes(oldReader.ReadToEnd());
						oldStream.Close();

						// Min guards against re-encoded data being shorter than the limit.
						int keep = Math.Min(data.Length, STD_LOG_FILE_SIZE_KB);
						FileStream newStream = new FileStream(this.filename, FileMode.Create);
						newStream.Write(data, data.Length - keep, keep);
						newStream.Close();
					}
                    catch (UnauthorizedAccessException)
                    {
                        this.stream = null;
                        this.writer = null;
                    }
                    catch (IOException)
                    {
                        this.stream = null;
                        this.writer = null;
                    }
				}
			}
		}

	    protected void Flush()
	    {
            // Shares the instance lock with Log and Close, so a flush never runs in the middle of
            // a write or after the writer is closed.
            lock (this)
            {
                if (writer != null)
                {
                    writer.Flush();
                }
            }
	    }
	}
}
