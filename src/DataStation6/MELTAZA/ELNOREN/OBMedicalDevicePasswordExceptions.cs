namespace MELTAZA.ELNOREN
{
    /// <summary>
    /// A legacy editor could not log on to its medical device because the device asks for a
    /// password and none was given.
    /// </summary>
    public class OBMedicalDevicePasswordRequiredException : MedicalDeviceLogonException
    {
        public OBMedicalDevicePasswordRequiredException() { }

        public OBMedicalDevicePasswordRequiredException(string userMessage, string detailMessage, string editorName) : base(userMessage, detailMessage, editorName) { }
    }

    /// <summary>
    /// The device refused the password a legacy editor gave it.
    /// </summary>
    public class OBMedicalDevicePasswordInvalidException : MedicalDeviceLogonException
    {
        public OBMedicalDevicePasswordInvalidException() { }

        public OBMedicalDevicePasswordInvalidException(string userMessage, string detailMessage, string editorName) : base(userMessage, detailMessage, editorName) { }
    }
}
