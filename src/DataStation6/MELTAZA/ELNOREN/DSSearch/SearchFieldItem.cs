/*
 * Describes one searchable field: display name, translation id, data type name, and the TableName
 * that providers compare (e.g. "DeviceID" or "CustomField_…") to choose how to match. ToString
 * returns the display name.
 */
using System.Windows.Controls;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.DSSearch
{
	public class SearchFieldItem
	{
		public SearchFieldItem( string name, int translationId, string dataTypeName, string tableName )
		{
			TableName = tableName;
			Name = name;
			DataTypeName = dataTypeName;
			TranslationID = translationId;
		}
		public string DataTypeName
		{
			get;
			set;
		}
		public string TableName
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public int TranslationID
		{
			get;
			set;
		}
		public override string ToString()
		{
			return Name;
		}
	}

}
