/*
 * Three product identifiers with explicit numeric values 20, 21 and 22.
 */
namespace MELTAZA.Galmevia.Registration
{
    public enum DSProductID
    {
        standardID = 20,
        professionalID = 21,
        productionID = 22,
    }
}
