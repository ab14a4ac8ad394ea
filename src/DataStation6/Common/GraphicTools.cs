using System.Windows.Forms;
using System.Drawing;

namespace Common
{
	public class GraphicTools
	{
		public GraphicTools()
		{
			
		}

		/// <summary>
		/// Calculates the lenght of the Lable, to fit the Text.
		/// </summary>
		/// <param name="ctrl">Ptr at a lable</param>
		/// <returns>Length in Pixels, 0 if error occurs</returns>
		public static int GetDynamicCtrlLen4Lable(Label ctrl)
		{
			if (ctrl == null || ctrl.Text.Length == 0)
			{
				return 0;
			}			
			// The average character width is scaled to one extra character as margin; a 10
			// character text 80 pixels wide gives 8 * 11 = 88.
			return (int)(ctrl.CreateGraphics().MeasureString(ctrl.Text, ctrl.Font).Width/ctrl.Text.Length * (ctrl.Text.Length + 1));
		}

		/// <summary>
		/// Calculates the lenght of the combo, based on the longest item.
		/// </summary>
		/// <param name="ctrl">Ptr at a combo</param>
		/// <returns>Length in Pixels, 0 if error occurs</returns>
		public static int GetDynamicCtrlLen4ComboBox(ComboBox ctrl)
		{
			int nRetLength = 0;
			int nNewLength = 0;
			SizeF oNewStrSize;

			if (ctrl != null)
			{
				foreach(string sItem in ctrl.Items)
				{
					oNewStrSize = ctrl.CreateGraphics().MeasureString(sItem, ctrl.Font);
					// Two extra characters plus 16 pixels leave room for the drop-down button. An
					// empty item divides by zero, and a non-string item throws in the cast.
					nNewLength = (int)(oNewStrSize.Width/sItem.Length * (sItem.Length + 2) + 16);
					if (nNewLength > nRetLength)
					{
						nRetLength = nNewLength;
					}
				}
			}
			
			return nRetLength;
		}
		
		public static int GetDynamicCtrlLen4CheckBox(CheckBox ctrl)
		{
			int nRetLength = 0;

			if (ctrl != null)
			{
				if (ctrl.Text.Length > 0)
				{
					nRetLength = (int)(ctrl.CreateGraphics().MeasureString(ctrl.Text, ctrl.Font).Width/ctrl.Text.Length * (ctrl.Text.Length + 2));
				}
				// 30 pixels are added for the check mark, so an empty text still gives 30 and only
				// null gives 0.
				nRetLength += 30;
			}
			
			return nRetLength;
		}

		public static int GetDynamicCtrlLen4RadioBtn(RadioButton ctrl)
		{
			int nRetLength = 0;

			if (ctrl != null && ctrl.Text.Length > 0)
			{
				// Three extra characters of margin; null or empty text gives 0.
				return (int)(ctrl.CreateGraphics().MeasureString(ctrl.Text, ctrl.Font).Width/ctrl.Text.Length * (ctrl.Text.Length + 3));
			}
			
			return nRetLength;
		}

	}
}
