using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// The DSPluginListManager class is a plugin manager that inserts the plugin controls into an 
    /// ItemsControl (PluginItemsControl) instead of a Panel. 
    /// </summary>
    public class DSPluginListManager : DSPluginManager
    {
        /// <summary>
        /// For DSPluginListManager, the PluginItemsControl should be used instead of setting the PluginContainer. 
        /// </summary>
        public override Panel PluginContainer
        {
            // Both accessors throw so that a caller cannot place plugins into a Panel by mistake.
            // Any base-class code that reads PluginContainer will also throw for this type.
            get
            {
                throw new Exception("For DSPluginListManager, the PluginItemsControl should be used instead of PluginContainer");
            }
            set
            {
                throw new Exception("For DSPluginListManager, the PluginItemsControl should be used instead of PluginContainer");
            }
        }

        /// <summary>
        /// Sets a items content control as the target for inserting child plugin controls. 
        /// </summary>
        public ItemsControl PluginItemsControl
        { get; set; }

        /// <summary>
        /// Automatically inserts the plugin control into the plugin container. This method will be called once 
        /// for each successfully loaded plugin.  
        /// </summary>
        /// <param name="plugin">Plugin to insert a container for.</param>
        protected override void AddPluginControlToContainer(IDSPlugin plugin)
        {
            // While PluginItemsControl is null, plugin controls are silently not shown, and they
            // are not added later when the property is set.
            if (PluginItemsControl != null)
            {
                // Add the plugins visual...
                Control pluginControl = GetControlForPlugin(plugin);
                // The Contains check stops the same control from being added twice when a plugin
                // is inserted more than once. An ItemsControl would otherwise accept the
                // duplicate.
                if (pluginControl != null && !PluginItemsControl.Items.Contains(pluginControl))
                {
                    PluginItemsControl.Items.Add(pluginControl);
                }
            }
        }

        /// <summary>
        /// Automatically removes the plugin control from the plugin container. 
        /// </summary>
        /// <param name="plugin">Plugin to remove the container for.</param>
        protected override void RemovePluginControlFromContainer(IDSPlugin plugin)
        {
            if (PluginItemsControl != null)
            {
                // Remove the plugins visual...
                Control pluginControl = GetControlForPlugin(plugin);
                if (pluginControl != null && PluginItemsControl.Items.Contains(pluginControl))
                {
                    PluginItemsControl.Items.Remove(pluginControl);
                }
            }
        }

        /// <summary>
        /// Creates an initialisation plugin action for the supplied plugin and marks its control host type as "List". 
        /// </summary>
        /// <param name="plugin">Plugin to create the initialisation action for.</param>
        /// <returns>IDSPluginAction</returns>
        protected override IDSPluginAction GetPluginInitialisationAction(IDSPlugin plugin)
        {
            IDSPluginAction initialisationAction = base.GetPluginInitialisationAction(plugin);
            // This marks the plugin as hosted in a list. It is added to the base action, so any
            // other data that action carries is kept.
            initialisationAction.SetActionDataValue("ControlHostType", "List");
            return initialisationAction;
        }
    }
}
