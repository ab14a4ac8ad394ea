using System.Drawing;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.DK
{
	/// <summary>
	/// Corporate look of the Galmevia dialogs.
	/// </summary>
	public abstract class CI
	{
		public static Font stdFont = new Font("Arial",8.25f,FontStyle.Regular,GraphicsUnit.Point,0);
		public static Color DarkOrange = Color.FromArgb(255,140,0);
		public static Color ColorDarkOrange = DarkOrange;
	}

	/// <summary>
	/// Button that accepts its form.
	/// </summary>
	public class OKButton : Button
	{
		public OKButton()
		{
			DialogResult = DialogResult.None;
		}
	}

	/// <summary>
	/// Button that dismisses its form.
	/// </summary>
	public class CancelButton : Button
	{
		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged(e);
			Form form = Parent as Form;
			if (form != null && form.CancelButton == null) form.CancelButton = this;
		}
	}
}
