/*
 * Code-behind for a XAML resource dictionary; its click and checked handlers are empty, so those
 * events have no effect.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Calendar
{
    public partial class CalUICtrlResources : ResourceDictionary
    {
        private void AddToResource_Click(object sender, RoutedEventArgs e)
        {

        }

        private void userChecked_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
