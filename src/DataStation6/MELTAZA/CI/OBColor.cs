using System.Drawing;

namespace MELTAZA.CI
{
  /// <summary>
  /// The corporate colours of the WinForms editors (the WPF ones are MELTAZA.ELNOREN.CI.OBColor).
  /// </summary>
  public class OBColor
  {
    public static readonly Color SilverGray50   = Color.FromArgb(166, 166, 166);
    public static readonly Color EditorBackColor = Color.FromArgb(185, 205, 229);

    private OBColor()
    {
    }
  }
}
