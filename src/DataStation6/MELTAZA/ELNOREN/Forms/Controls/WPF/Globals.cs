/*
 * Enumerations for a side (left, right, both or undefined) and a weight unit, Kg or Lb.
 */
namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
	public enum Side
	{
		Left,
		Right,
		Both,
		Undefined
	}
	public enum WeightUnit
	{
		Kg,
		Lb
	}
}
