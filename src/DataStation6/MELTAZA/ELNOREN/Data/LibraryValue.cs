/*
 * Stores a key, an object value and an optional package together, each exposed through a
 * read-write property that stores whatever it is given without checks.
 */
namespace MELTAZA.ELNOREN.Data
{
    public class LibraryValue : ILibraryValue
    {
        private string key;
        private object value;
        private IPackage package;

        /// <summary>
        /// Chains to the three-argument constructor with a null package.
        /// </summary>
        public LibraryValue(string key, object value) : this(key, value, null)
        {
        }

        public LibraryValue(string key, object value, IPackage package)
        {
            this.key = key;
            this.value = value;
            
            this.package = package;
        }
        public string Key
        {
            get
            {
                return key;
            }

            set
            {
                key = value;
            }
        }

        /// <summary>
        /// Typed as object, so callers must cast what they read back.
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Null when the two-argument constructor was used and nothing has been assigned since.
        /// </summary>
        public IPackage Package
        {
            get
            {
                return package;
            }

            set
            {
                package = value;
            }
        }
    }
}
