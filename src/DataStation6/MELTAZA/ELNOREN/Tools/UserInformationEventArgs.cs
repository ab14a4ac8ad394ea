/*
 * Carries one text message as event data; it is set by the constructor and can be changed later.
 */
using System;

namespace MELTAZA.ELNOREN.Tools
{
    public class UserInformationEventArgs : EventArgs
    {
        public UserInformationEventArgs(string message)
        {
            Message = message;
        }
 
        public string Message { get; set; }
    }
}
