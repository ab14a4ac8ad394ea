using MindFusion.Scheduling.Wpf;
using System.Windows;

namespace MELTAZA.ELNOREN.Calendar
{
    public partial class EvvoDor : Theme
    {
    }
}
