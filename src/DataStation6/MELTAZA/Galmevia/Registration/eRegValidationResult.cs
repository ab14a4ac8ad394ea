/*
 * Registration validation outcomes with explicit values; Failed is declared last but holds 2.
 */
namespace MELTAZA.Galmevia.Registration
{
    public enum eRegValidationResult
	{
		eRvrRegistrationOK					= 0,
		eRvrRegistrationDSExpired			= 1,
		eRvrRegistrationAppExpired			= 3,	
		eRvrRegistrationDSAndAppExpired		= 4,
		eRvrRegistrationFailed				= 2,
	}
}
