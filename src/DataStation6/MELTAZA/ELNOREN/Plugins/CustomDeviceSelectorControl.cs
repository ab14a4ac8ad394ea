using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Control for selecting custom devices
    /// </summary>
    public class CustomDeviceSelectorControl : UserControl
    {
        /// <summary>
        /// Define the DependencyProperty for SelectedDevice
        /// </summary>
        public static readonly DependencyProperty SelectedDeviceProperty =
            DependencyProperty.Register("SelectedDevice", typeof(string), typeof(CustomDeviceSelectorControl));
        /// <summary>
        /// Gets or sets the selected device
        /// </summary>
        public string SelectedDevice
        {
            // Returns null until a device has been chosen; GetSelection passes that null straight
            // to the host.
            get { return (string)GetValue(SelectedDeviceProperty); }
            set { SetValue(SelectedDeviceProperty, value); }
        }

        /// <summary>
        /// Define the DependencyProperty for DeviceTypeDisplayName
        /// </summary>
        public static readonly DependencyProperty DeviceTypeDisplayNameProperty =
            DependencyProperty.Register("DeviceTypeDisplayName", typeof(string), typeof(CustomDeviceSelectorControl));
        /// <summary>
        /// Gets or sets the display name for the device type
        /// </summary>
        public string DeviceTypeDisplayName
        {
            get { return (string)GetValue(DeviceTypeDisplayNameProperty); }
            set { SetValue(DeviceTypeDisplayNameProperty, value); }
        }

        /// <summary>
        /// Define the DependencyProperty for DeviceTypeShortDisplayName
        /// </summary>
        public static readonly DependencyProperty DeviceTypeShortDisplayNameProperty =
            DependencyProperty.Register("DeviceTypeShortDisplayName", typeof(string), typeof(CustomDeviceSelectorControl));
        /// <summary>
        /// Gets or sets the short display name for the device type
        /// </summary>
        public string DeviceTypeShortDisplayName
        {
            get { return (string)GetValue(DeviceTypeShortDisplayNameProperty); }
            set { SetValue(DeviceTypeShortDisplayNameProperty, value); }
        }

        /// <summary>
        /// Define the DependencyProperty for DeviceTypeParameters
        /// </summary>
        public static readonly DependencyProperty DeviceTypeParametersProperty =
            DependencyProperty.Register("DeviceTypeParameters", typeof(IList<string>), typeof(CustomDeviceSelectorControl));
        /// <summary>
        /// Gets the list of paramters that have values that need to be passed from the device selector to the device 
        /// </summary>
        public IList<string> DeviceTypeParameters
        {
            // No default list is registered, so this stays null unless DefineSelectedDeviceType in
            // a derived control assigns one.
            get { return (IList<string>)GetValue(DeviceTypeParametersProperty); }
            set { SetValue(DeviceTypeParametersProperty, value); }
        }

        /// <summary>
        /// Define the dependency property for the translations wrapper
        /// </summary>
        public static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(CustomDeviceSelectorControl));
        /// <summary>
        /// Gets the translations available for binding in the control
        /// </summary>
        public ITranslationsBindableWrapper Translations
        {
            // Set from the plugin during Initialise, so it stays null if InitialiseTranslations
            // has not run before Initialise.
            get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        /// <summary>
        /// Occurs when an action for the DSPlugin has occurred
        /// </summary>
        public event EventHandler<DSPluginActionEventArgs> ActionOccurred;

        /// <summary>
        /// Fires the OnActionOccurred event for the DSPlugin
        /// </summary>
        /// <param name="eventArgs">The event args to pass with the event</param>
        protected virtual void OnActionOccurred(DSPluginActionEventArgs eventArgs)
        {
            // Nothing is raised until the plugin subscribes during Initialise; actions reported
            // before then are dropped.
            if (ActionOccurred != null)
            {
                ActionOccurred(this, eventArgs);
            }
        }

        /// <summary>
        /// Fires the DSPlugin action to report a selection is made
        /// </summary>
        protected virtual void ReportSelectionMade()
        {
            // Names and parameters must be filled in before the event is raised, because the host
            // may send GetSelection as soon as it sees SelectionMade.
            DefineSelectedDeviceType();

            // The host matches on this exact action string, so renaming it breaks selection
            // reporting.
            var eventArgs = new DSPluginActionEventArgs(new DSPluginAction("SelectionMade"));
            OnActionOccurred(eventArgs);
        }

        /// <summary>
        /// Defines the DeviceTypeDisplayName, DeviceTypeShortDisplayName and DeviceTypeParameters for the selected device type
        /// </summary>
        protected virtual void DefineSelectedDeviceType()
        {
        }

        /// <summary>
        /// Fires the DSPlugin action to report the selection was cancelled
        /// </summary>
        protected virtual void ReportSelectionCancelled()
        {
            // Unlike a selection, a cancel leaves the display names and parameters unchanged, so
            // GetSelection still returns the earlier values.
            var eventArgs = new DSPluginActionEventArgs(new DSPluginAction("SelectionCancelled"));
            OnActionOccurred(eventArgs);
        }

        /// <summary>
        /// Initialises the default values of parameters and elements on the control
        /// </summary>
        public virtual void InitialiseDefaults()
        {
        }
    }
}
