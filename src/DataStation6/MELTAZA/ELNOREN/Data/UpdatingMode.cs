namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// How far a wrapper is refreshed from its information item: the item alone, or the item with
    /// its sub-items.
    /// </summary>
    public enum UpdatingMode
    {
        UpdateThis,
        All
    }
}
