using System;
using System.Linq;
using System.ComponentModel;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Provides an interface for plugins.    
    /// </summary>
    public interface IDSPlugin : INotifyPropertyChanged
    {
        /// <summary>
        /// Requests that the plugin perform specified action.
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <returns></returns>
        IDSPluginActionResponse PerformAction(IDSPluginAction action);

        /// <summary>
        /// Requests that the plugin perform specified action.
        /// </summary>
        /// <param name="actionType">The type of action to perform.</param>
        /// <returns>The resulting response from the action that has been attempted to be performed.</returns>
        IDSPluginActionResponse PerformAction(string actionType);

        /// <summary>
        /// Gets a string that represents the display name of the plugin.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The designated UI Editor plugin that should be used for this plugin.
        /// </summary>
        string SuppliedEditorName { get; set; }

        /// <summary>
        /// Gets a string that represents the version number of the plugin.
        /// </summary>
        string Version { get; }


        /// <summary>
        /// Gets / Sets the Plugin's unique ID.
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// Gets / Sets the language that this plugin is aimed at. Provides for potential for multi-language plugins.
        /// </summary>
        string Language { get; set; }

        /// <summary>
        /// Gets a string that represents the name of the plugin.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets / Sets the InfoBuild root path of the executable that is running.
        /// </summary>
        string OBRootPath { get; set; }

        /// <summary>
        /// Gets a string that represents the version of the Plugin Interface that the plugin implements.
        /// </summary>
        string PluginInterfaceVersion { get; }

        /// <summary>
        /// Gets a Double that represents an Index number that is used to order Plugins.
        /// </summary>
        double PluginIndex { get; }

        /// <summary>
        /// Occurs when the Action has completed.
        /// </summary>
        event EventHandler<DSPluginActionEventArgs> ActionOccurred;

        /// <summary>
        /// Gets a reference to the Action and Response History Log for the host.
        /// </summary>
        IDSPluginActionLog Log { get; }


        /// <summary>
        /// Reference to the group that this plugin belongs to.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// Index to order the group in amongst other groups
        /// </summary>
        double GroupIndex { get; }

        /// <summary>
        /// Display text for the group named by GroupName; GroupIndex orders groups and PluginIndex
        /// orders plugins, both as doubles, so values such as 1.5 can fit between 1 and 2.
        /// </summary>
        string GroupDisplayName { get; }

        /// <summary>
        /// Creates an action of the given type for this plugin, for example to pass to
        /// PerformAction(IDSPluginAction).
        /// </summary>
        IDSPluginAction CreateAction(string actionType);
    }




}
