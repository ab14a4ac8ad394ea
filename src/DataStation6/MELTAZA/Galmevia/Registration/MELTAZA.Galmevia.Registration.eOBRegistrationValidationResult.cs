namespace MELTAZA.Galmevia.Registration
{
   /// <summary>
   /// Result of validating the registration
   /// </summary>
   public enum eRegValidationResult : int
   {
      /// <summary>
      /// The result of the validation is OK to go.
      /// </summary>
      eRvrRegistrationOK,

      /// <summary>
      /// Registration code provided is for a trial, and has expired. DataStation
      /// is expired, and presumably some other portion, like an additional module,
      /// is not.
      /// </summary>
      eRvrRegistrationDSExpired,

      /// <summary>
      /// Registration code provided is for a trial, and has expired. A portion other than
      /// DataStation has expired.
      /// </summary>
      eRvrRegistrationAppExpired = 3,

      /// <summary>
      /// Registration code provided is for a trial, and has expired. Both DataStation and
      /// some other portion have expired.
      /// </summary>
      eRvrRegistrationDSAndAppExpired = 4,

      /// <summary>
      /// Registration validation has failed.
      /// </summary>
      eRvrRegistrationFailed = 2
   }

   /// <summary>
   /// Result of running the Registration Script on a licence event.
   /// </summary>
   public enum eLicenseCheckResult
   {
      /// <summary>
      /// Okay after running registration
      /// </summary>
      eLcrOK,

      /// <summary>
      /// Registration expired.
      /// </summary>
      eLcrExpired,

      /// <summary>
      /// Registration error occurred.
      /// </summary>
      eLcrFailed4AnyReason,

      /// <summary>
      /// The names the registration dialog (091) uses for the same results.
      /// </summary>
      eOK = eLcrOK,
      eLicenseExpired = eLcrExpired,
      eWrongVersion = eLcrFailed4AnyReason
   }

   /// <summary>
   /// Indicates whether the expiry of a licence key is a warning or an exception.
   /// </summary>
   public enum eOBexpiryFlag : int
   {
      /// <summary>
      /// Expiry key value indicating that the piece of software in question just
      /// shows a warning about the key expiring, but keeps running.
      /// </summary>
      eObefQuitOnExpiry,
      /// <summary>
      /// Expiry key value indicating that the piece of software in question will stop
      /// working as soon as the licence key expires.
      /// </summary>
      eObefWarnOnExpiry
   }
}
