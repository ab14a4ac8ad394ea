using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// Provides extension read methods on information items
    /// </summary>
    public interface IDataLayerX
    {
        /// <summary>
        /// Loads one item by its identifier, optionally with properties, to the given depth.
        /// </summary>
        IInformationItem InformationItemByGuid(System.Guid itemIdentifier, bool populateProperties, int populationDepth);
    }
}
