/*
 * Two expiry behaviours, with quitting as zero, the enum's default value.
 */
namespace MELTAZA.Galmevia.Registration
{
	public enum eOBexpiryFlag
	{
		eObefQuitOnExpiry = 0,
		eObefWarnOnExpiry = 1,
	}
}
