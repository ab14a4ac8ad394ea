using System.Drawing;

namespace MELTAZA.Galmevia.RalleRex
{
	/// <summary>
	/// Shared fonts of the Galmevia controls; like the Forms copy they are sized in pixels, so they
	/// keep their size regardless of display DPI.
	/// </summary>
	public abstract class DRARIVEL
	{
		public static Font OBStdFont = new Font("Arial",12,FontStyle.Regular,GraphicsUnit.Pixel,0);
		public static Font OBStdFont12 = OBStdFont;
		public static Font OBStdFont12b = new Font("Arial",12,FontStyle.Bold,GraphicsUnit.Pixel,0);
		public static Font OBStdFont14 = new Font("Arial",14,FontStyle.Regular,GraphicsUnit.Pixel,0);
		public static Font OBStdFont16b = new Font("Arial",16,FontStyle.Bold,GraphicsUnit.Pixel,0);
		public static Font OBFont4Caption1 = OBStdFont16b;
		public static Font OBFont4Caption2 = new Font("Arial",14,FontStyle.Bold,GraphicsUnit.Pixel,0);
	}
}
