namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Names a job property an editor wants filled from the job's recent or historical values
    /// (IEditor.RecentPropertiesRequired); the shell reads it as its name.
    /// </summary>
    public class PropertyDescriptor
    {
        public string PropertyName { get; set; }

        public override string ToString()
        {
            return PropertyName;
        }
    }
}
