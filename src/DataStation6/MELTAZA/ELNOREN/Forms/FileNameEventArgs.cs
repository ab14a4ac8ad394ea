/*
 * Event data carrying a file name, a job id and a company GUID.
 */
using System;

namespace MELTAZA.ELNOREN.Forms
{
	/// <summary>
	/// Summary description for FileNameEventArgs.
	/// </summary>
	public class FileNameEventArgs : System.EventArgs
	{
		private string fileName;
		private int jobID;
		private Guid companyGUID;

		/// <summary>
		/// No constructor sets companyGUID, so it stays Guid.Empty until the CompanyGUID setter is
		/// used.
		/// </summary>
		public FileNameEventArgs(string fileName, int jobID)
		{
			this.jobID = jobID;
			this.fileName = fileName;
		}
		/// <summary>
		/// A jobID of -1 marks that no job is tied to the file.
		/// </summary>
		public FileNameEventArgs(string fileName)
		{
			this.jobID = -1;
			this.fileName = fileName;
		}
		public FileNameEventArgs()
		{
			this.jobID = -1;
			this.fileName = string.Empty;
		}

		public string FileName
		{
			get { return this.fileName; }
			set { this.fileName = value; }
		}
		public int JobID
		{
			get { return this.jobID; }
			set { this.jobID = value; }
		}
		public Guid CompanyGUID
		{
			get { return this.companyGUID; }
			set { this.companyGUID = value; }
		}
	}
}
