/*
 * Exception carrying a user message and an editor name next to the detail text that becomes the
 * base Message. The parameterless and two-argument constructors chain down with empty strings.
 */
using System;

namespace MELTAZA.ELNOREN
{
	public class OBEditorLoadException : ApplicationException
	{
		private string userMessage;
		private string editorName;

		public OBEditorLoadException() : this( "", "" )
		{
		}



		public OBEditorLoadException(string userMessage, string detailMessage) : this( userMessage, detailMessage, "" )
		{
		}

		/// <summary>
		/// Only detailMessage reaches the base exception; the user message and editor name are
		/// available only through this class's properties.
		/// </summary>
		public OBEditorLoadException( string userMessage, string detailMessage, string editorName ) : base ( detailMessage )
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
