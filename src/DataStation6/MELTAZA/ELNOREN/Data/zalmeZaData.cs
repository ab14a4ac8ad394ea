/*
 * Holds one record's integer ID, string ID, text and language as plain read/write properties, with
 * no validation on set.
 */
namespace MELTAZA.ELNOREN.Data
{
	public class zalmeZaData
	{
		/// <summary>
		/// Starts at -1; the string fields below start empty, but their setters store null if
		/// given.
		/// </summary>
		private int id = -1;
		public int ID
		{
			get{return id;}
			set{id = value;}
		}

		private string strid = string.Empty;
		public string strID
		{
			get{return strid;}
			set{strid = value;}
		}

		private string text = string.Empty;
		public string Text
		{
			get{return text;}
			set{text = value;}
		}

		private string lang = string.Empty;
		public string Language
		{
			get{return lang;}
			set{lang = value;}
		}

		public zalmeZaData()
		{
		}
	}
}
