namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// One mapping between an item property (root item + path) and a named blob value.
    /// </summary>
    public interface IDataBlobSynchronisationItem
    {
        IInformationItem RootInformationItem { get; set; }
        string PathToTargetItem { get; set; }
        string ItemPropertyName { get; set; }
        string BlobPropertyName { get; set; }
        IDataBlobSynchronisationItemConverter Converter { get; set; }
    }

    /// <summary>
    /// Converts a value between its information-item form and its blob form.
    /// </summary>
    public interface IDataBlobSynchronisationItemConverter
    {
        object ConvertToBlobValue(object informationItemValue);
        object ConvertToInformationItemValue(object blobValue);
    }
}
