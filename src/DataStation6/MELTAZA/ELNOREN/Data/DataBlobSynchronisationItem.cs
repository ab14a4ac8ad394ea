
/*
 * Describes one mapping between a property of an information item, found from a root by an
 * optional path, and a named data blob property, with an optional value converter.
 */
namespace MELTAZA.ELNOREN.Data
{
    public class DataBlobSynchronisationItem : IDataBlobSynchronisationItem
    {
        public IInformationItem RootInformationItem { get; set; }
        public string PathToTargetItem {get;set;}
        public string ItemPropertyName { get;set;}
        public string BlobPropertyName { get;set;}
        public IDataBlobSynchronisationItemConverter Converter { get; set;}
    }
}
