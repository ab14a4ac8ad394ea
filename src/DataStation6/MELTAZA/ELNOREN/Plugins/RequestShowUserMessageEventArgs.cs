/*
 * Carries user messages to show, and the settable ButtonPressed string lets a handler pass a
 * result back to the raiser.
 */
using System;

namespace MELTAZA.ELNOREN.Plugins
{
    public class RequestShowUserMessageEventArgs : EventArgs
    {
        public IUserMessages UserMessages { get; set; }
        public string ButtonPressed { get; set; }

        public RequestShowUserMessageEventArgs(IUserMessages userMessages)
        {
            this.UserMessages = userMessages;
        }
    }
}
