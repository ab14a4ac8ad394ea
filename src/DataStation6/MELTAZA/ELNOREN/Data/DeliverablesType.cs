/*
 * Integer codes 0, 1 and 2 for three kinds of deliverable.
 */
namespace MELTAZA.ELNOREN.Data
{
    public enum DeliverablesType
    {
        Unspecified = 0,
        Custom = 1,
        OffTheShelf = 2,
    }
}
