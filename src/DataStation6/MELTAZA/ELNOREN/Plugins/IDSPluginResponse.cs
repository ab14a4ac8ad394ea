using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Provides an interface for an IDSPluginAction
    /// </summary>
    public interface IDSPluginAction : ICloneable
    {
        /// <summary>
        ///  Extended data storage for storing small pieces of information associated with the action when performed.
        /// </summary>
        IDictionary<string, object> ActionData { get; }

        /// <summary>
        /// Enables the returning of the specified value as an object type from the action collection.
        /// </summary>
        /// <param name="key">The key name of the value to retrieve.</param>
        /// <returns></returns>
        object GetActionDataValue(string key);

        /// <summary>
        /// Enables the returning of the specified value as an object type from the action collection.
        /// </summary>
        /// <param name="key">The key name of the value to retrieve.</param>
        /// <param name="defaultValue">The default value that is returned if no data value is present</param>
        /// <returns></returns>
        object GetActionDataValue(string key, object defaultValue);

        /// <summary>
        /// Enables the setting of the specified value in the action collection.
        /// If the key value does not exist in the collection then it is created and its value set.
        /// If the key value does exist then its value is overidden.
        /// </summary>
        /// <param name="key">The key name of the value to set.</param>
        /// <param name="value">The value to set.</param>
        /// <returns></returns>
        void SetActionDataValue(string key, object value);


        /// <summary>
        /// Gets / Sets a string representing which type of Action is being requested or performed.
        /// </summary>
        string ActionType { get; set; }

        /// <summary>
        /// Gets / Sets a string that represents the PluginID that this action is being sent to.
        /// </summary>
        string Target { get; set; }

        /// <summary>
        /// Source should be set by the Host when the action created.
        /// </summary>
        string Source { get; set; }

        /// <summary>
        /// Gets / Sets the response that the action has had made against it.
        /// </summary>
        IDSPluginActionResponse Response { get; set; }


    }

    /// <summary>
    /// Represents a collection of Plugin Actions.
    /// </summary>
    public interface IDSPluginActionLog : IList<IDSPluginActionLogItem>
    {
        /// <summary>
        /// Clears the log.
        /// </summary>
        void ClearLog();

        /// <summary>
        /// Gets or sets a value that sets how the logging should be controlled.
        /// </summary>
        bool LoggingEnabled { get; set; }

        /// <summary>
        /// Records an action sent to a plugin and returns the new entry.
        /// </summary>
        IDSPluginActionLogItem LogAction(IDSPluginAction action, IDSPlugin plugin);

        /// <summary>
        /// Records a response from a plugin and returns the new entry.
        /// </summary>
        IDSPluginActionLogItem LogResponse(IDSPluginActionResponse response, IDSPlugin plugin);

        /// <summary>
        /// Records an action and its response together as one entry, with a separate time for each.
        /// </summary>
        IDSPluginActionLogItem LogActionAndResponse(IDSPluginAction action, DateTime actionTimeOccurred, IDSPluginActionResponse response, DateTime responseTimeOccurred, IDSPlugin plugin);
    }

    /// <summary>
    /// Provides an interface for a DataStore log entry for plugin actions and event.
    /// </summary>
    public interface IDSPluginActionLogItem
    {
        /// <summary>
        /// Marks an entry as an event rather than a requested action.
        /// </summary>
        bool IsEvent { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates when the action occurred.
        /// </summary>
        DateTime ActionTimeOccurred { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates when the response occurred.
        /// </summary>
        DateTime ResponseTimeOccurred { get; set; }

        /// <summary>
        /// Gets or sets the action that occurred.
        /// </summary>
        IDSPluginAction Action { get; set; }

        /// <summary>
        /// Gets or sets the response to the action.
        /// </summary>
        IDSPluginActionResponse Response { get; set; }

        /// <summary>
        /// Gets or sets the name of the plugin that performed the action and response.
        /// </summary>
        string PluginName { get; set; }
        /// <summary>
        /// ID of the plugin that performed the action, alongside PluginName.
        /// </summary>
        string PluginID { get; set; }
    }

    /// <summary>
    /// Represents a response to a request that can be made of a Plugin.
    /// </summary>
    public interface IDSPluginActionResponse
    {

        /// <summary>
        /// The Action that this is a response to.
        /// </summary>
        IDSPluginAction Action { get; }

        /// <summary>
        /// Gets or sets a string representing the details of the response.
        /// </summary>
        string ResponseDetail { get; set; }


        /// <summary>
        /// Gets or sets a value that indicates the result status of the response.    
        /// </summary>
        ActionResult Result { get; set; }

        /// <summary>
        /// Extended data storage for storing small pieces of information associated with the action when performed.
        /// </summary>
        IDictionary<string, object> ResponseData { get; }

        /// <summary>
        /// Enables the returning of the specified value as an object type from the response collection.
        /// </summary>
        /// <param name="key">The key name of the value to retrieve.</param>
        /// <returns></returns>
        object GetResponseDataValue(string key);

        /// <summary>
        /// Enables the returning of the specified value as an object type from the response collection.
        /// </summary>
        /// <param name="key">The key name of the value to retrieve.</param>
        /// <param name="defaultValue">The default value that is returned if no data value is present</param>
        /// <returns></returns>
        object GetResponseDataValue(string key, object defaultValue);

        /// <summary>
        /// Enables the setting of the specified value in the response collection.
        /// If the key value does not exist in the collection then it is created and its value set.
        /// If the key value does exist then its value is overidden.
        /// </summary>
        /// <param name="key">The key name of the value to set.</param>
        /// <param name="value">The value to set.</param>
        /// <returns></returns>
        void SetResponseDataValue(string key, object value);

        /// <summary>
        /// Source should be set by the Plugin in the response.
        /// </summary>
        string Source { get; set; }
    }
    /// <summary>
    /// Provides an interface for retrieving plugin metadata values.
    /// </summary>
    public interface IDSPluginMetadata
    {
        /// <summary>
        /// Retrieves the category that the plugin will be assigned to.
        /// </summary>
        string PluginCategory { get; }

        /// <summary>
        /// Retrieves the index of the plugin.
        /// </summary>
        [DefaultValue(0.0)]

        double PluginIndex { get; }
    }
}
