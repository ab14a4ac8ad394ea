namespace MELTAZA.ELNOREN.Plugins
{
    using System;
    using System.ComponentModel;
    using MELTAZA.ELNOREN.Data;

    /// <summary>
    /// Base of every DataStation plugin: holds the identity and grouping that the plugin managers
    /// sort by, logs each action with its response, and hands actions to the overridable Do.
    /// </summary>
    public abstract class DSPlugin : IDSPlugin
    {
        private string id;
        private string language;
        private IDSPluginActionLog log;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

        public virtual string ID
        {
            get { return this.id; }
            set { this.id = value; this.OnPropertyChanged("ID"); }
        }

        public virtual string Language
        {
            get { return this.language; }
            set { this.language = value; this.OnPropertyChanged("Language"); }
        }

        public virtual string Name
        {
            get { return this.GetType().Name; }
        }

        public virtual string DisplayName
        {
            get { return this.Name; }
        }

        public virtual string SuppliedEditorName { get; set; }

        public virtual string Version
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public virtual string OBRootPath { get; set; }

        public virtual string PluginInterfaceVersion
        {
            get { return typeof(IDSPlugin).Assembly.GetName().Version.ToString(); }
        }

        public virtual double PluginIndex
        {
            get { return 0; }
        }

        public virtual string GroupName
        {
            get { return this.Name; }
        }

        public virtual double GroupIndex
        {
            get { return 0; }
        }

        public virtual string GroupDisplayName
        {
            get { return this.GroupName; }
        }

        /// <summary>
        /// The translations of the plugin's texts, switched to the plugin's language on
        /// initialisation.
        /// </summary>
        public ITranslationsBindableWrapper Translations { get; set; }

        protected virtual void InitialiseTranslationHandling()
        {
            if (this.Translations != null && !string.IsNullOrEmpty(this.Language))
            {
                this.Translations.ChangeLanguage(this.Language);
            }
        }

        /// <summary>
        /// The text for the ID in the current language, or the default text.
        /// </summary>
        protected string GetTranslation(int translationID, string defaultText)
        {
            if (this.Translations != null)
            {
                ITextItem text = this.Translations[translationID, defaultText];
                if (text != null && !string.IsNullOrEmpty(text.Text))
                {
                    return text.Text;
                }
            }
            return defaultText;
        }

        public IDSPluginActionLog Log
        {
            get
            {
                if (this.log == null)
                {
                    this.log = DSPluginActionLogFactory.GetDSPluginActionLogInstance();
                }
                return this.log;
            }
        }

        /// <summary>
        /// Performs the action through Do; the response is also attached to the action, stamped
        /// with this plugin as its source and logged.
        /// </summary>
        public IDSPluginActionResponse PerformAction(IDSPluginAction action)
        {
            DateTime actionTime = DateTime.Now;
            IDSPluginActionResponse response = this.Do(action);
            if (response != null)
            {
                if (response.Source == null)
                {
                    response.Source = this.ID;
                }
                action.Response = response;
            }
            this.Log.LogActionAndResponse(action, actionTime, response, DateTime.Now, this);
            return response;
        }

        public IDSPluginActionResponse PerformAction(string actionType)
        {
            return this.PerformAction(this.CreateAction(actionType));
        }

        public IDSPluginAction CreateAction(string actionType)
        {
            return this.CreatePluginAction(actionType);
        }

        /// <summary>
        /// Creates an action whose source is this plugin and whose target is left for the host.
        /// </summary>
        protected virtual IDSPluginAction CreatePluginAction(string actionType)
        {
            return new DSPluginAction(actionType) { Source = this.ID };
        }

        /// <summary>
        /// Handles an action. The base gives the action's own response back untouched (result
        /// Unknown), so subclasses handle whatever the base left unhandled.
        /// </summary>
        protected virtual IDSPluginActionResponse Do(IDSPluginAction action)
        {
            if (action.Response == null)
            {
                action.Response = new DSPluginActionResponse(action);
            }
            return action.Response;
        }

        protected virtual void OnActionOccurred(DSPluginActionEventArgs e)
        {
            if (e.Action != null && e.Action.Response == null)
            {
                e.Action.Response = new DSPluginActionResponse(e.Action);
            }
            this.Log.LogAction(e.Action, this).IsEvent = true;
            EventHandler<DSPluginActionEventArgs> handler = this.ActionOccurred;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return this.Name + " [" + this.ID + "]";
        }
    }
}
