namespace MELTAZA.ELNOREN.Plugins
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an action in communication between the host application
    /// and the plugin.
    /// </summary>
    public class DSPluginAction : IDSPluginAction, ICloneable
    {
        #region Fields

        /// <summary>
        /// The action type.
        /// </summary>
        private string actionType;

        /// <summary>
        /// The target of the action.
        /// </summary>
        private string target;

        /// <summary>
        /// The source of the action, e.g. the host name of the host application.
        /// </summary>
        private string source;

        /// <summary>
        /// Data that is linked to the action. 
        /// </summary>
        private readonly Dictionary<string, object> actionData = new Dictionary<string, object>();

        /// <summary>
        /// A response for the action.
        /// </summary>
        private IDSPluginActionResponse response;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DSPluginAction"/> class.
        /// </summary>
        public DSPluginAction()
        {
            // Every action starts with a response tied to itself, so Response is not null unless
            // it is set to null later.
            this.response = new DSPluginActionResponse(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DSPluginAction"/> class.
        /// </summary>
        /// <param name="actionType">The type of the action.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public DSPluginAction(string actionType) : this()
        {
            this.actionType = actionType;
        }

        #endregion

        #region IDSPluginAction members

        /// <summary>
        /// Gets a dictionary of action data.
        /// </summary>
        /// <value>The action data.</value>
        public IDictionary<string, object> ActionData
        {
            get
            {
                return this.actionData;
            }
        }

        /// <summary>
        /// Gets the value of an action data element, using the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The object belonging to the key, or null if the key wasn't found.</returns>
        public object GetActionDataValue(string key)
        {
            object value = null;
            // TryGetValue leaves value null when the key is missing; a null key throws
            // ArgumentNullException from the dictionary.
            this.ActionData.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Gets the value of an action data element, using the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The object belonging to the key, or <c>defaultValue</c> if the key wasn't found.</returns>
        public object GetActionDataValue(string key, object defaultValue)
        {
            object actionDataValue = this.GetActionDataValue(key);
            // A stored null counts as missing: a key explicitly set to null also returns
            // defaultValue.
            if (actionDataValue == null)
            {
                return defaultValue;
            }

            return actionDataValue;
        }

        /// <summary>
        /// Sets the value of an action data element.
        /// </summary>
        /// <param name="key">The key of the action data element.</param>
        /// <param name="value">The value of the action data element.</param>
        public void SetActionDataValue(string key, object value)
        {
            // The indexer adds a new key or overwrites an existing one, and never throws on a
            // duplicate.
            this.ActionData[key] = value;
        }

        /// <summary>
        /// Gets or sets the type of the action.
        /// </summary>
        /// <value>The type of the action.</value>
        public string ActionType
        {
            get
            {
                return this.actionType;
            }

            set
            {
                this.actionType = value;
            }
        }

        /// <summary>
        /// Gets or sets the target of the action.
        /// </summary>
        /// <value>The target.</value>
        public string Target
        {
            get
            {
                return this.target;
            }

            set
            {
                this.target = value;
            }
        }

        /// <summary>
        /// Gets or sets the source of the action.
        /// </summary>
        /// <value>The source.</value>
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
        /// Gets or sets the response to the action.
        /// </summary>
        /// <value>The response.</value>
        public IDSPluginActionResponse Response
        {
            get
            {
                return this.response;
            }

            set
            {
                this.response = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // With no action type, text starts as null; string concatenation treats null as empty,
            // so the result is still usable.
            string text = this.ActionType;

            if (!string.IsNullOrEmpty(this.Source))
            {
                text += " (Source: " + this.Source + ")";
            }

            if (!string.IsNullOrEmpty(this.Target))
            {
                text += " (Target: " + this.Target + ")";
            }

            if (this.ActionData.Count > 0)
            {
                // Only the number of entries is shown, never the values. For example, two entries
                // give "Open (Source: host) -- 2 ActionData values specified".
                text += " -- " + this.ActionData.Count + " ActionData values specified";
            }

            return text;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Shallow copy: the clone shares the same ActionData dictionary and Response object,
            // so changing data on one changes the other.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
