/*
 * Declares a synchroniser that holds a list of mappings and the data blob proxy they apply to. It
 * copies values in both directions, to the blob and back to the information manager. Mappings can
 * be built alone or built and added in one call, and each direction of copying returns a bool.
 */
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Copies mapped information-item values to and from the job values of a data blob.
    /// </summary>
    public interface IDataBlobSynchroniser
    {
        IList<IDataBlobSynchronisationItem> SynchronisationItems { get; set; }
        IDataBlobProxy DataBlob { get; set; }
        /// <summary>
        /// The converter is optional and defaults to null, so a mapping may carry no converter at
        /// all.
        /// </summary>
        IDataBlobSynchronisationItem CreateSynchronisationItem(IInformationItem rootItem, string pathToTargetItem, string itemPropertyName, string blobPropertyName, IDataBlobSynchronisationItemConverter converter = null);
        IDataBlobSynchronisationItem AddSynchronisationItem(IInformationItem rootItem, string pathToTargetItem, string itemPropertyName, string blobPropertyName, IDataBlobSynchronisationItemConverter converter = null);
        void AddSynchronisationItem(IDataBlobSynchronisationItem syncItem);
        bool SynchroniseToBlob();
        bool SynchroniseToInformationManager();
    }
}
