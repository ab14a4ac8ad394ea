namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Decides whether an item (job, device, patient) belongs to a smart group.
    /// </summary>
    public interface ISmartGroupContentChecker
    {
        bool CheckItemBelongsToSmartGroup(IInformationItem item);
    }
}
