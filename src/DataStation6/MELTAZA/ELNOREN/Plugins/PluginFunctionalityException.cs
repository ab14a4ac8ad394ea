namespace MELTAZA.ELNOREN.Plugins
{
    using System;

    /// <summary>
    /// Thrown when a plugin cannot do what the framework requires of it; carries the action that
    /// was being performed.
    /// </summary>
    [Serializable]
    public class PluginFunctionalityException : Exception
    {
        public PluginFunctionalityException(string message, IDSPluginAction action)
            : base(message)
        {
            this.Action = action;
        }

        [NonSerialized]
        private IDSPluginAction action;

        public IDSPluginAction Action
        {
            get { return this.action; }
            private set { this.action = value; }
        }
    }
}
