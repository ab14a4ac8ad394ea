using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Forms.Controls
{
    /// <summary>
    /// Menu item of a legacy editor's menu, with what the shell needs to merge it into its own
    /// menu: the owning editor, the shell menu it joins (GlobalMenuName), whether it stays while
    /// the editor is inactive (IsPermanent) and whether it is reachable without opening the editor.
    /// </summary>
    public class OBMenuStripItem : ToolStripMenuItem
    {
        public string OwnerName { get; set; }
        public string GlobalMenuName { get; set; }
        public bool IsPermanent { get; set; }
        public bool DirectlyAccessible { get; set; }
    }
}
