/*
 * Records the outcome of a plugin action: a result, optional detail and source text, and a keyed
 * bag of extra values, tied to the action it answers. Setting ResponseDetail or Result, or storing
 * a value through SetResponseDataValue, raises PropertyChanged, but setting Source does not.
 * Readers fetch stored values by key, optionally with a fallback, and ToString condenses the whole
 * state into one line.
 */
namespace MELTAZA.ELNOREN.Plugins
{
    using System.Collections.Generic;
    using System.ComponentModel;

    using MELTAZA.ELNOREN.Plugins;

    public class DSPluginActionResponse : IDSPluginActionResponse, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once and handed out as is through ResponseData, so writes made directly on that
        /// dictionary raise no change notification.
        /// </summary>
        private readonly IDictionary<string, object> responseData = new Dictionary<string, object>();

        private readonly IDSPluginAction action;

        private string responseDetail;
        private ActionResult result;
        private string source;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves Action null for a response that is not tied to an action.
        /// </summary>
        public DSPluginActionResponse()
            : this(null)
        {
        }

        public DSPluginActionResponse(IDSPluginAction action)
        {
            this.action = action;
        }

        public IDSPluginAction Action
        {
            get
            {
                return this.action;
            }
        }

        public string ResponseDetail
        {
            get
            {
                return this.responseDetail;
            }
            set
            {
                this.responseDetail = value;

                this.OnPropertyChanged("ResponseDetail");
            }
        }

        public ActionResult Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;

                this.OnPropertyChanged("Result");
            }
        }

        public IDictionary<string, object> ResponseData
        {
            get
            {
                return this.responseData;
            }
        }

        /// <summary>
        /// A missing key yields null rather than throwing, while a null key makes the underlying
        /// Dictionary throw ArgumentNullException.
        /// </summary>
        public object GetResponseDataValue(string key)
        {
            object value = null;
            this.ResponseData.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Falls back both when the key is absent and when it is present but stored as null.
        /// </summary>
        public object GetResponseDataValue(string key, object defaultValue)
        {
            object returnValue = this.GetResponseDataValue(key);
            if (returnValue == null)
            {
                return defaultValue;
            }
            return returnValue;
        }

        /// <summary>
        /// An existing key is overwritten, and the event names the whole dictionary rather than the
        /// key.
        /// </summary>
        public void SetResponseDataValue(string key, object value)
        {
            this.ResponseData[key] = value;
            this.OnPropertyChanged("ResponseData");
        }

        public string Source
        {
            get
            {
                return this.source;
            }

            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// Appends only the non-empty parts; for example, detail "timeout", no source and two
        /// entries give the result text plus " (Detail: timeout) -- 2 ResponseData values
        /// specified".
        /// </summary>
        public override string ToString()
        {
            string returnValue = this.Result.ToString();

            if (!string.IsNullOrEmpty(this.ResponseDetail))
            {
                returnValue = returnValue + " (Detail: " + this.ResponseDetail + ")";
            }

            if (!string.IsNullOrEmpty(this.Source))
            {
                returnValue = returnValue + " (Source: " + Source + ")";
            }

            if (this.ResponseData.Count > 0)
            {
                returnValue = returnValue + " -- " + this.ResponseData.Count + " ResponseData values specified";
            }
            return returnValue;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nothing is subscribed, since the event field is then null.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
