using System;

namespace MELTAZA.ELNOREN.Applications
{
	/// <summary>
	/// Underlying values are 0, 1, 2.
	/// </summary>
	public enum DbConnectionMethod 
	{
		defaultConnectionMethod = 0,
		windowsAuthConnectionMethod,
		customConnectionMethod 
	}


    /// <summary>
    /// -1 stands for a system that has not been identified.
    /// </summary>
    public enum DbmsSys
    {
        unknown = -1,
        jet = 0,
        sql,
        sqlce
    }



	/// <summary>
	/// Holds the password in both plain and encrypted form. DatabaseSystem and
	/// DataBaseConnectionMethod are ints, presumably the DbmsSys and DbConnectionMethod values.
	/// </summary>
	public interface IDBConnectionParameter
	{
		System.Boolean DatabaseAdvanced{get;set;}
		System.String  DatabaseFilename{get;set;} 
		System.String ServerName{get;set;}
		System.String DatabaseName{get;set;}
		System.String DatabaseUser{get;set;}
		System.String DatabasePasswordPlain{get;set;}
		System.String DatabasePasswordEncrypted{get;set;}  
		int DatabaseSystem{get;set;}
		int DataBaseConnectionMethod{get;set;}
		bool Modified{get;set;}
	}
}
