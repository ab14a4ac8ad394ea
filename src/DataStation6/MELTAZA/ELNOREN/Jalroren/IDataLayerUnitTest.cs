/*
 * Exposes a settable request population counter for unit tests.
 */
namespace MELTAZA.ELNOREN.Jalroren
{
    public interface IDataLayerUnitTest
    {
        int RequestPopulationCounter { get; set; }
    }
}
