/*
 * Shared constants and enumerations. UnsetInt and UnsetDouble both equal 10001.
 */
namespace MELTAZA.ELNOREN
{
	public class OBConstant
	{
		public const int UnsetInt = 10001;
		public const double UnsetDouble = 10001;
	}

	public enum DeliverablesType
	{
		unspecified = 0, custom, offTheShelf
	}

	public enum Direction
	{
		/// <summary>
		/// Unknown takes -1, so posterior is 0 and the later members count up from it.
		/// </summary>
		unknown = -1, posterior = 0, anterior, medial, lateral, distal, proximal
	}

	public enum ESMode
	{
		Normal = 0, ComponentSelectionOnly, NoComponentSelection
	}

	public enum MeasurementUnit
	{
		/// <summary>
		/// Numbering starts at 1, so 0 is not a defined member, and default(MeasurementUnit) is not
		/// mm.
		/// </summary>
		mm = 1, cm, inch
	}

	public enum PatientGender
	{
		notKnown = 0, female, male
	}

	public enum PatientType
	{
		Unknown = 0, Man, Woman, Child
	}

	public enum ReduType
	{
		unknown = 0, percent, millimeter
	}

	public enum Side
	{
		unknown = 0, left, right
	}

	public enum UpperLimbJobType
	{
		unknown = 0, myo, nonMyo
	}
}
