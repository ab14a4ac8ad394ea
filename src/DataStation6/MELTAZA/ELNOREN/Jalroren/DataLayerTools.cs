/*
 * Builds parameters for SQL Server Compact commands by adding a uniqueidentifier-typed parameter
 * to a command and setting its value.
 */
using System.Data.SqlServerCe;
using MELTAZA.ELNOREN.Data;




namespace MELTAZA.ELNOREN.Jalroren
{
    internal static class DataLayerTools
    {
        #region Parameter Addition

        public static SqlCeParameter AddUniqueidentifierParameter(SqlCeCommand cmd, string parameterName, object value)
        {
            SqlCeParameter p = cmd.Parameters.Add(parameterName, System.Data.SqlDbType.UniqueIdentifier);
            p.Value = value;
            // The returned parameter is already attached to cmd.
            return p;
        }

        #endregion
    }
}
