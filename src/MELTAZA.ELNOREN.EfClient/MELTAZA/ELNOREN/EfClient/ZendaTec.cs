using System;
using System.Data.Entity;
using System.IO;

namespace MELTAZA.ELNOREN.EfClient
{
    /// <summary>
    /// This Wrapper class to manage passing in the '.sdf'
    /// database name (passed in from external other APP)
    /// </summary>
    public class ZendaTec : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// this Default constructor that uses the default Client
        /// database (ds.sdf in the common application data folder)
        /// </summary>
        public ZendaTec()
        {
            //gets  the "CommonApplicationData" folder -ALLUSERSPROFILE
            var progDataLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            
            //Create the path to the Database
            Database = Path.Combine(progDataLocation, @"Tallezo Caldedex\DataBase\ds.sdf");
            ClientEntities = new ClientModelContainer(DefineClientConnction(Database));
                    
        }

        /// <summary>
        /// used when you want to override the default database 
        /// (passed in from external other APP)
        /// </summary>
        /// <param name="databaseName"></param>
        public ZendaTec(string databaseName)
        {
            // The path is stored exactly as given and is not checked here; a missing file only
            // surfaces when the context first connects.
            Database = databaseName;
            ClientEntities = new ClientModelContainer(DefineClientConnction(databaseName));
        }

        /// <summary>
        /// used when you want to override the default database 
        /// (passed in from external other APP)
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="passWord"></param>
        public ZendaTec(string databaseName, string passWord)
        {
            Database = databaseName;
            ClientEntities = new ClientModelContainer(DefineClientConnction(databaseName, passWord));
        }

        /// <summary>
        /// property to hold the full name of database
        /// </summary>
        public string Database { get; set; }


        /// <summary>
        /// Public property to get the ClientModelContainer
        /// </summary>
        public ClientModelContainer ClientEntities { get; private set; }
       
        /// <summary>
        /// DefineClientConnction - used to define the "Connections String" 
        /// with the override database
        /// </summary>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        private static string DefineClientConnction(string databaseName)
        {
            // The metadata resources ClientModel.csdl, .ssdl and .msl must be embedded in a loaded
            // assembly, or the context cannot be built from this string.
            var connectionString = string.Format(@"metadata=res://*/ClientModel.csdl|res://*/ClientModel.ssdl|res://*/ClientModel.msl;provider=System.Data.SqlServerCe.3.5;provider connection string=""Data Source={0};Password={1};Persist Security Info=True""",
                            databaseName, "DATABASE_PASSWORD_PLACEHOLDER");
            return connectionString;
        }

        /// <summary>
        /// DefineClientConnction is used to define the "Connections String" 
        /// with the override database
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static string DefineClientConnction(string databaseName, string password)
        {
            var connectionString = @"metadata=res://*/ClientModel.csdl|res://*/ClientModel.ssdl|res://*/ClientModel.msl;provider=System.Data.SqlServerCe.3.5;provider connection string=""Data Source={0};Password={1};Persist Security Info=True""";
            if (string.IsNullOrEmpty(password))
            {
                // A null or empty password drops the Password key entirely, so the provider opens
                // the file without one instead of being given an empty password.
                connectionString = @"metadata=res://*/ClientModel.csdl|res://*/ClientModel.ssdl|res://*/ClientModel.msl;provider=System.Data.SqlServerCe.3.5;provider connection string=""Data Source={0};Persist Security Info=True""";
            }

            // string.Format ignores the unused second argument when the no-password template lacks
            // {1}.
            return string.Format(connectionString, databaseName, password);
        }

        /// <summary>
        /// Dispose of the Container.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of the Container.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    if (ClientEntities != null)
                    {
                        ClientEntities.Dispose();
                        // Clearing the reference makes later reads of ClientEntities return null
                        // rather than a disposed context.
                        ClientEntities = null;
                    }
                }

                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }
    }
}
