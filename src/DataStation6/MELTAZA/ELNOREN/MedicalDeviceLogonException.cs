/*
 * Exception that keeps a user message and an editor name apart from the detail text, which becomes
 * the base Message. The shorter constructors chain to the three-argument one and pass empty
 * strings for values they lack.
 */
using System;

namespace MELTAZA.ELNOREN
{
    public class MedicalDeviceLogonException : ApplicationException
	{
		private string userMessage;
		private string editorName;

		public MedicalDeviceLogonException() : this( "", "" )
		{
		}



		public MedicalDeviceLogonException(string userMessage, string detailMessage) : this( userMessage, detailMessage, "" )
		{
		}

		public MedicalDeviceLogonException( string userMessage, string detailMessage, string editorName ) : base ( detailMessage )
		{
			this.userMessage = userMessage;
			this.editorName = editorName;
	    }

		public string UserMessage
		{
			get{ return userMessage;}
		}
		public string EditorName
		{
			get { return editorName;}
		}
	}
}
