/*
 * SynoRa matches these IDs against CurrentEdition and joins them into the Editions list.
 */
namespace MELTAZA.Galmevia.Registration
{
    public enum ClstID : int
    {
        standardID = 60,
    }

    public enum DSProductID : int
    {
        standardID = 20,
        professionalID = 21,
        productionID = 22,
    }
}
