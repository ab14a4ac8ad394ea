/*
 * Keeps a cache of stored-procedure SqlCommand objects keyed by procedure name. CreateNewCommand
 * must run before AddParameter for the same name, because AddParameter leaves an unregistered name
 * untouched. GetCommand then hands back the cached command with its accumulated parameters. The
 * connection is left for the caller to set.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Collections;
using System.Data;

namespace MELTAZA.ELNOREN.Jalroren
{
    class StoredProcedures
    {
        #region PRIVATE_MEMBERS
        private Hashtable storedProceduresList; 
        #endregion

        #region PUBLIC_METHODS

        public StoredProcedures()
        {
            storedProceduresList = new Hashtable();
        }

        /// <summary>
        /// type must be a boxed SqlDbType, since the cast in the new-parameter branch throws
        /// InvalidCastException otherwise.
        /// </summary>
        public void AddParameter(string nameOfStoredProcedure, string parameter, object type, int size, object parameterValue)
        {
            if (storedProceduresList.ContainsKey(nameOfStoredProcedure))
            {
                SqlCommand command = (SqlCommand) storedProceduresList[nameOfStoredProcedure];
                SqlParameter param = null;
                // For a parameter that already exists only the value is replaced; the size and
                // type passed on later calls are ignored.
                if(command.Parameters.Contains(parameter))
                {
                    param = command.Parameters[parameter];
                    param.Value = parameterValue;
                }else
                {
                    param = new SqlParameter();
                    param.ParameterName = parameter;
                    param.Size = size;
                    param.SqlDbType = (SqlDbType)type;
                    param.Value = parameterValue;
                    command.Parameters.Add(param);
                }
            }
            
        }

        /// <summary>
        /// Registering a name twice keeps the first command and its parameters, so repeat calls are
        /// harmless.
        /// </summary>
        public void CreateNewCommand(string nameOfStoredProcedure)
        {
            if (!storedProceduresList.ContainsKey(nameOfStoredProcedure))
            {
                SqlCommand newSqlCommand = new SqlCommand(nameOfStoredProcedure);
                newSqlCommand.CommandType = CommandType.StoredProcedure;
                storedProceduresList.Add(nameOfStoredProcedure, newSqlCommand);
            }
        }

        /// <summary>
        /// Returns null for any name not registered, including when the cache is empty.
        /// </summary>
        public SqlCommand GetCommand(string nameOfStoredProcedure)
        {
            SqlCommand cmd = null;
            if (storedProceduresList.Count > 0 && storedProceduresList.ContainsKey(nameOfStoredProcedure))
            {
               
                cmd = storedProceduresList[nameOfStoredProcedure] as SqlCommand;
            }
            return cmd;
        }
        #endregion
    }
}
