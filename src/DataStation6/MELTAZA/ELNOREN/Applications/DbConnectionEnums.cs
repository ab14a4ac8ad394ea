/*
 * Enumerations for the connection authentication method and the database system, where the system
 * uses -1 for unknown.
 */
using System;

namespace MELTAZA.ELNOREN.Applications
{
	public enum DbConnectionMethod 
	{
		defaultConnectionMethod = 0,
		windowsAuthConnectionMethod,
		customConnectionMethod 
	}


    public enum DbmsSys
    {
        unknown = -1,
        jet = 0,
        sql,
        sqlce
    }
}
