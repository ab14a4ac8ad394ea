/*
 * Three license check outcomes: success is zero, expiry one, any other failure two.
 */
namespace MELTAZA.Galmevia.Registration
{
	public enum eLicenseCheckResult
	{
		eLcrOK	= 0,
		eLcrExpired	= 1,
		eLcrFailed4AnyReason = 2
	}
}
