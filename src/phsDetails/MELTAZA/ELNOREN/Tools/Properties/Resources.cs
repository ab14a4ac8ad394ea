namespace MELTAZA.ELNOREN.Tools.Properties
{
    /// <summary>
    /// The resources of phsDetails.dll (Resources.resources beside this file): the CE mark of the
    /// details panel, a blank placeholder image.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("MELTAZA.ELNOREN.Tools.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap CE_Symbol
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CE_Symbol"); }
        }
    }
}
