/*
 * Four exception types derive from OBRegistrationException, each adding only a constructor that
 * passes a numeric code and a message to the base constructor.
 */
namespace MELTAZA.Galmevia.Registration
{
	/// <summary>
	/// Callers can catch one of these types to tell a failure cause apart, or catch the base type
	/// to handle all four.
	/// </summary>
	public class OBRegistrationProductNotRegisteredException : OBRegistrationException
	{
		public OBRegistrationProductNotRegisteredException(int code, string message): base(code, message)
		{
		}
	}

	public class OBRegistrationLicenceFailedWrongLicenceCodeException : OBRegistrationException
	{
		public OBRegistrationLicenceFailedWrongLicenceCodeException(int code, string message): base(code, message)
		{
		}
	}

	public class OBRegistrationLicenceExpiredException : OBRegistrationException
	{
		public OBRegistrationLicenceExpiredException(int code, string message): base(code, message)
		{
		}
	}

	public class OBRegistrationLicenceInvalidProductCodeException : OBRegistrationException
	{
		public OBRegistrationLicenceInvalidProductCodeException(int code, string message): base(code, message)
		{
		}
	}
}
