/*
 * Exception naming a field and the length it exceeded. The base message is built from both, so
 * "Name" and 50 give "Name is longer than 50 characters!", and the two values remain readable.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
	public class FieldStringToLongExeption : ApplicationException
	{
		private string fieldName;
		private int maxFieldLength;

        public FieldStringToLongExeption( string fieldName, int maxFieldLength ) : base( fieldName + 
            " is longer than " + maxFieldLength.ToString() + " characters!" )
		{
			this.fieldName = fieldName;
			this.maxFieldLength = maxFieldLength;
		}

		public string FieldName
		{
			get{ return fieldName;}
		}
		public int MaxFieldLength
		{
			get { return maxFieldLength;}
		}
	}
}
