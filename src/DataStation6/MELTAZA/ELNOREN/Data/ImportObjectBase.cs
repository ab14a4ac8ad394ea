/*
 * Declares an internal, empty class whose constructor does nothing.
 */
namespace MELTAZA.ELNOREN.Data
{
    class ImportObjectBase
    {
        public ImportObjectBase()
        {
        }
    }
}
