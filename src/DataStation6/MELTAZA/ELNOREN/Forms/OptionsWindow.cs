namespace MELTAZA.ELNOREN.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using MELTAZA.ELNOREN.Editors;
    using MELTAZA.ELNOREN.Plugins;
    using MELTAZA.ELNOREN.Tools;

    /// <summary>
    /// The options dialog that the shell opens for the framework manager's ShowOptionsDialog: the
    /// standard option pages in a list, the chosen page beside it. OK lets every page check its
    /// values, then tells each that the save is complete (its HandleSaveComplete writes its
    /// settings); Cancel keeps what was stored.
    /// </summary>
    public class OptionsWindow : Window
    {
        private readonly ListBox pageList = new ListBox { Width = 200, DisplayMemberPath = "DisplayName" };
        private readonly Grid pagePanel = new Grid();
        private DocumentEditorPluginManager optionsPluginManager;

        public OptionsWindow(DSFrameworkManager frameworkManager)
        {
            FrameworkManager = frameworkManager;
            Title = "Options";
            Width = 900;
            Height = 640;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button ok = new Button { Content = frameworkManager.Translations[100, "OK"].Text, IsDefault = true, Width = 80, Margin = new Thickness(4) };
            Button cancel = new Button { Content = frameworkManager.Translations[101, "Cancel"].Text, IsCancel = true, Width = 80, Margin = new Thickness(4) };
            ok.Click += (s, e) => SavePages();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel layout = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(pageList, Dock.Left);
            layout.Children.Add(buttons);
            layout.Children.Add(pageList);
            layout.Children.Add(pagePanel);
            Content = layout;
            pageList.SelectionChanged += (s, e) =>
            {
                if (pageList.SelectedItem != null)
                    optionsPluginManager.ActivatePlugin((IDSPlugin)pageList.SelectedItem, false);
            };
        }

        public DSFrameworkManager FrameworkManager { get; private set; }

        /// <summary>
        /// Loads the pages and shows the one whose ID ends with the given one (the home editor asks
        /// for "StandardDSGeneral", the -HC start for "General"), else the first.
        /// </summary>
        public void Initialise(string optionEditorID)
        {
            optionsPluginManager = new DocumentEditorPluginManager(FrameworkManager.Language)
            {
                InformationManager = FrameworkManager.InformationManager,
                Authoriser = FrameworkManager.Authoriser,
                PluginContainer = pagePanel
            };
            FrameworkManager.AddStandardPluginManagerEventHandlers(optionsPluginManager);
            // the pages' setting, language and save requests go to the framework manager, as the main editors' do
            optionsPluginManager.ActionOccurred += (s, e) => FrameworkManager.HandleActionOccurred(e.Action);
            var pages = new Dictionary<string, IDSPlugin>
            {
                { "StandardDSGeneral", new DSGeneralOptionEditorPlugin() },
                { "StandardDSPrint", new DSPrintOptionEditorPlugin() },
                { "StandardDSSigning", new SigningOptionEditorPlugin() },
                { "StandardDSOrdering", new OrderingOptionEditorPlugin() },
                { "StandardDSCalendarView", new CalendarViewOptionEditorPlugin() },
                { "StandardDSDBConnection", new DBConnectionOptionEditorPlugin() },
                { "StandardDSGroups", new DSGroupsOptionEditorPlugin() }
            };
            foreach (KeyValuePair<string, IDSPlugin> page in pages)
            {
                page.Value.ID = page.Key;
                optionsPluginManager.AddPlugin(page.Value);
            }
            optionsPluginManager.InitialisePlugins();
            List<IDSPlugin> ordered = optionsPluginManager.OrderedPlugins.ToList();
            pageList.ItemsSource = ordered;
            pageList.SelectedItem = ordered.FirstOrDefault(p => !string.IsNullOrEmpty(optionEditorID) && p.ID.EndsWith(optionEditorID, StringComparison.OrdinalIgnoreCase)) ?? ordered.FirstOrDefault();
        }

        private void SavePages()
        {
            // a page that refuses its values (e.g. a service address without its port) keeps the dialog open
            if (!optionsPluginManager.CheckPluginValidityAcceptableToUser(optionsPluginManager.Plugins.ToList(), false, false, false))
                return;
            optionsPluginManager.InformPluginsSaveCompleted();
            DialogResult = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            optionsPluginManager.RemoveAllPlugins();
        }
    }
}
