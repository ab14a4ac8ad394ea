/*
 * Supplies shared styling values for the forms code: two opaque orange shades created anew on each
 * read, three Arial fonts sized in pixels, two callback signatures, and a contract exposing only a
 * parent's width and height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.Forms
{
	public abstract class DRARIVEL
	{
		public DRARIVEL()
		{
		}

		public static Color ClrOrange
		{get{return Color.FromArgb(255, 250, 110, 80);}}

		public static Color ClrOrangeDark
		{get{return Color.FromArgb(255, 255, 74, 35);}}

		/// <summary>
		/// GraphicsUnit.Pixel keeps text 12 pixels tall regardless of screen DPI.
		/// </summary>
		public static Font OBStdFont = new Font("Arial",12,FontStyle.Regular,System.Drawing.GraphicsUnit.Pixel,0);
		public static Font OBStdFontBold = new Font("Arial",12,FontStyle.Bold,System.Drawing.GraphicsUnit.Pixel,0);
		public static Font OBTest = new Font("Arial",16,FontStyle.Bold,System.Drawing.GraphicsUnit.Pixel,0);
	}

	public delegate void ButtonClicked(object sender,EventArgs e);
	public delegate void StateChanged(bool bState);

	public interface IParent
	{
		int Width{get;}
		int Height{get;}
	}
}
