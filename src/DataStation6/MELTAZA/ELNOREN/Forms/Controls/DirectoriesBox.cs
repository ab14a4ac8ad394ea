using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Forms.Controls
{
  /// <summary>
  /// A one-line text box for a folder path; its owner sets the completion from the file system.
  /// </summary>
  public class DirectoriesBox : TextBox
  {
  }
}
