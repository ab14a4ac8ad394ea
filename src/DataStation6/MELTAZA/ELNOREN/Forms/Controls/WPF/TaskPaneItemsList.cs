using System.Collections.ObjectModel;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// The Task Pane items list.
    /// </summary>
    public class TaskPaneItemsList : ObservableCollection<IOBTaskPaneItem>
    {
    }
}
