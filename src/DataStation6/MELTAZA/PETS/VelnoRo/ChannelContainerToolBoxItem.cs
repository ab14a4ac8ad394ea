/*
 * Declares an empty class with no members.
 */
using System.Windows.Forms;


namespace MELTAZA.PETS.VelnoRo
{
	public class ChannelContainerToolBoxItem
	{
		
	}
}
