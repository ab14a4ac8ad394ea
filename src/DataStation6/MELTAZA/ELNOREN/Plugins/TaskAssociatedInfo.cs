/*
 * Groups an information item, a viewable item and a task pane item; each property is set
 * separately and starts null.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;

namespace MELTAZA.ELNOREN.Plugins
{
    public class TaskAssociatedInfo
    {
        public IInformationItem InformationItem { get; set; }
        public IViewableItem ViewableItem { get; set; }
        public IOBTaskPaneItem TaskPaneItem { get; set; }
    }
}
