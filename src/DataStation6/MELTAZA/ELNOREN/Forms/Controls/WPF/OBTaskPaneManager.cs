using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;

namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// The task pane of the main window: one context per editor (or per home-screen list), of
    /// which the current one is shown in the pane. The pane sits in the context's target container,
    /// or in the default one.
    /// </summary>
    public class OBTaskPaneManager : IOBTaskPaneManager
    {
        private static OBTaskPaneManager instance;
        private readonly Dictionary<string, IOBTaskPaneContext> contexts = new Dictionary<string, IOBTaskPaneContext>();
        private readonly ContentControl taskPaneControl = new ContentControl { Focusable = false };
        private IOBTaskPaneContext currentContext;
        private Panel defaultTargetContainer;

        public static OBTaskPaneManager GetInstance()
        {
            // Created on first use; later calls return the same manager.
            return instance ?? (instance = new OBTaskPaneManager());
        }

        public IDictionary<string, IOBTaskPaneContext> Contexts
        {
            get { return contexts; }
        }

        public void AddContext(IOBTaskPaneContext context)
        {
            // A context with an existing key replaces the old one, and the old one's activators
            // are not cleared.
            contexts[context.Key] = context;
        }

        public IOBTaskPaneContext AddContext(string contextKey)
        {
            IOBTaskPaneContext context = new OBTaskPaneContext(this, contextKey);
            AddContext(context);
            return context;
        }

        public IOBTaskPaneContext GetContext(string contextKey)
        {
            IOBTaskPaneContext context;
            // A null or unknown key gives null, which SetCurrent treats as no current context.
            return contextKey != null && contexts.TryGetValue(contextKey, out context) ? context : null;
        }

        public IOBTaskPaneContext SetCurrent(string contextKey)
        {
            IOBTaskPaneContext context = GetContext(contextKey);
            SetCurrent(context);
            return context;
        }

        public void SetCurrent(IOBTaskPaneContext context)
        {
            currentContext = context;
            // A context without its own container uses the default one. With neither, the pane
            // stays where it is.
            PlaceTaskPane(context != null && context.TargetContainer != null ? context.TargetContainer : defaultTargetContainer);
            Refresh();
        }

        public void Refresh()
        {
            // RootItem.DisplayContent is built once per item, so switching back to a context shows
            // the same element with its state.
            taskPaneControl.Content = currentContext == null ? null : currentContext.RootItem.DisplayContent;
        }

        public IOBTaskPaneContext CurrentContext
        {
            get { return currentContext; }
        }

        public Control TaskPaneControl
        {
            get { return taskPaneControl; }
        }

        public Panel DefaultTargetContainer
        {
            get { return defaultTargetContainer; }
            set
            {
                defaultTargetContainer = value;
                // Moves the pane only when the current context does not place it itself.
                if (currentContext == null || currentContext.TargetContainer == null)
                {
                    PlaceTaskPane(value);
                }
            }
        }

        public void RemoveContext(IOBTaskPaneContext associatedTaskPaneContext)
        {
            if (associatedTaskPaneContext == null)
            {
                return;
            }
            // Detaching first stops the context's controls from making it current again after
            // removal.
            associatedTaskPaneContext.ClearActivators();
            contexts.Remove(associatedTaskPaneContext.Key);
            if (currentContext == associatedTaskPaneContext)
            {
                // Removing the current context empties the pane and moves it to the default
                // container.
                SetCurrent((IOBTaskPaneContext)null);
            }
        }

        public void ActivateCurrentContext()
        {
            if (currentContext != null)
            {
                currentContext.ActivateNow();
            }
        }

        private void PlaceTaskPane(Panel container)
        {
            Panel parent = taskPaneControl.Parent as Panel;
            // A null container leaves the pane in place. A WPF element can have only one parent,
            // so it leaves the old panel before being added to the new one.
            if (container == null || parent == container)
            {
                return;
            }
            if (parent != null)
            {
                parent.Children.Remove(taskPaneControl);
            }
            container.Children.Add(taskPaneControl);
        }
    }

    /// <summary>
    /// One set of task pane items with the controls whose use makes the set current.
    /// </summary>
    public class OBTaskPaneContext : IOBTaskPaneContext
    {
        private readonly IOBTaskPaneManager manager;
        private readonly List<IOBActivator> activators = new List<IOBActivator>();
        private readonly OBTaskPaneItem rootItem;

        public OBTaskPaneContext(IOBTaskPaneManager manager, string key)
        {
            this.manager = manager;
            Key = key;
            // The root is shown as a scrolling panel of its sub items, whatever its display type.
            rootItem = new OBTaskPaneItem(key, TaskPaneItemDisplayType.SimpleCustomItem, null) { IsRoot = true };
        }

        public event EventHandler<ActivationEventArgs> Activate;

        public event EventHandler<ActivationEventArgs> PrepareToActivate;

        public string Key { get; set; }

        public IOBTaskPaneItem RootItem
        {
            get { return rootItem; }
        }

        public Panel TargetContainer { get; set; }

        public IList<IOBActivator> Activators
        {
            get { return activators; }
        }

        public IOBActivator AddActivator(Control targetControl, ActivationType activationType)
        {
            OBActivator activator = new OBActivator(targetControl, activationType);
            // Every activator routes into ActivateWith, so using any of them makes this context
            // current.
            activator.Activate += (sender, e) => ActivateWith(e);
            activators.Add(activator);
            return activator;
        }

        public void ClearActivators()
        {
            // Detached before clearing, so the controls no longer hold handlers into this context.
            foreach (IOBActivator activator in activators)
            {
                activator.DetachEvents();
            }
            activators.Clear();
        }

        public void ActivateNow()
        {
            ActivateWith(new ActivationEventArgs(null, ActivationType.Explicit));
        }

        private void ActivateWith(ActivationEventArgs e)
        {
            // PrepareToActivate runs before the context becomes current, so handlers can fill its
            // items before they are shown. Activate runs after.
            EventHandler<ActivationEventArgs> prepare = PrepareToActivate;
            if (prepare != null)
            {
                prepare(this, e);
            }
            // Skipping a context that is already current avoids placing and refreshing the pane
            // again.
            if (manager != null && manager.CurrentContext != this)
            {
                manager.SetCurrent(this);
            }
            EventHandler<ActivationEventArgs> activate = Activate;
            if (activate != null)
            {
                activate(this, e);
            }
        }
    }

    /// <summary>
    /// Raises Activate when its control is used in the way its activation type names.
    /// </summary>
    public class OBActivator : IOBActivator
    {
        private readonly Control targetControl;
        private readonly ActivationType activationType;

        public OBActivator(Control targetControl, ActivationType activationType)
        {
            this.targetControl = targetControl;
            this.activationType = activationType;
            // Handlers are attached on construction; DetachEvents is the only way to remove them.
            AttachEvents(true);
        }

        public event EventHandler<ActivationEventArgs> Activate;

        public Control TargetControl
        {
            get { return targetControl; }
        }

        public ActivationType ActivationType
        {
            get { return activationType; }
        }

        public void ActivateExplicitly()
        {
            EventHandler<ActivationEventArgs> handler = Activate;
            if (handler != null)
            {
                handler(this, new ActivationEventArgs(targetControl, activationType));
            }
        }

        public void DetachEvents()
        {
            AttachEvents(false);
        }

        private void AttachEvents(bool attach)
        {
            if (targetControl == null)
            {
                return;
            }
            switch (activationType)
            {
                case ActivationType.Click:
                    // The preview (tunneling) event fires even when a child, such as a button,
                    // marks the click handled.
                    if (attach) targetControl.PreviewMouseLeftButtonDown += OnTargetEvent; else targetControl.PreviewMouseLeftButtonDown -= OnTargetEvent;
                    break;
                case ActivationType.DoubleClick:
                    if (attach) targetControl.MouseDoubleClick += OnTargetEvent; else targetControl.MouseDoubleClick -= OnTargetEvent;
                    break;
                case ActivationType.Focus:
                    if (attach) targetControl.GotFocus += OnTargetEvent; else targetControl.GotFocus -= OnTargetEvent;
                    break;
                case ActivationType.SelectionChanged:
                    // A plain RoutedEventHandler is accepted for any routed event, so one handler
                    // serves all four. Controls of other kinds activate on focus.
                    RoutedEvent routedEvent = targetControl is TreeView ? TreeView.SelectedItemChangedEvent
                        : targetControl is Selector ? Selector.SelectionChangedEvent
                        : targetControl is TextBoxBase ? TextBoxBase.TextChangedEvent : UIElement.GotFocusEvent;
                    // Removal works with a new delegate because delegates compare equal by target
                    // and method.
                    if (attach) targetControl.AddHandler(routedEvent, new RoutedEventHandler(OnTargetEvent)); else targetControl.RemoveHandler(routedEvent, new RoutedEventHandler(OnTargetEvent));
                    break;
            }
        }

        private void OnTargetEvent(object sender, RoutedEventArgs e)
        {
            ActivateExplicitly();
        }
    }

    /// <summary>
    /// An entry of the task pane: a section (Group, Parent, Header) with sub items, a clickable task
    /// (SimpleItem, Task, ClickableContent) or a display (text or explicit content). DisplayContent
    /// is its element in the pane, made once and kept up to date.
    /// </summary>
    public class OBTaskPaneItem : IOBTaskPaneItem, INotifyPropertyChanged
    {
        private readonly TaskPaneItemsList items = new TaskPaneItemsList();
        private string displayText;
        private object explicitDisplayContent;
        private bool isExpanded;
        private Visibility visibility = Visibility.Visible;
        private FrameworkElement displayContent;
        private StackPanel subItemsPanel;

        public OBTaskPaneItem(string key, TaskPaneItemDisplayType displayType, string displayText)
        {
            Key = key;
            DisplayType = displayType;
            this.displayText = displayText;
            items.CollectionChanged += Items_CollectionChanged;
        }

        public event EventHandler<EventArgs> Clicked;

        public event PropertyChangedEventHandler PropertyChanged;

        internal bool IsRoot { get; set; }

        public string AutoID { get; set; }

        public string Key { get; set; }

        public TaskPaneItemsList Items
        {
            get { return items; }
        }

        public IOBTaskPaneItem Add(string itemKey)
        {
            return Add(itemKey, TaskPaneItemDisplayType.SimpleItem, itemKey);
        }

        public IOBTaskPaneItem Add(string itemKey, TaskPaneItemDisplayType displayType)
        {
            return Add(itemKey, displayType, itemKey);
        }

        public IOBTaskPaneItem Add(string itemKey, TaskPaneItemDisplayType displayType, string displayText)
        {
            IOBTaskPaneItem item = new OBTaskPaneItem(itemKey, displayType, displayText);
            Add(item);
            return item;
        }

        public void Add(IOBTaskPaneItem item)
        {
            item.Parent = this;
            items.Add(item);
        }

        public string DisplayText
        {
            get { return displayText; }
            // Content is raised too, since most display elements bind to it rather than to
            // DisplayText.
            set { displayText = value; OnPropertyChanged("DisplayText"); OnPropertyChanged("Content"); }
        }

        public object ExplicitDisplayContent
        {
            get { return explicitDisplayContent; }
            set { explicitDisplayContent = value; OnPropertyChanged("ExplicitDisplayContent"); OnPropertyChanged("Content"); }
        }

        /// <summary>
        /// What the item shows: its explicit content, else its text.
        /// </summary>
        public object Content
        {
            // Explicit content wins over the text.
            get { return explicitDisplayContent ?? displayText; }
        }

        public object DisplayContent
        {
            // Built on first access and kept. AutoID and DisplayType are read only then, so set
            // them before the item is first shown.
            get { return displayContent ?? (displayContent = CreateDisplayContent()); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        public TaskPaneItemDisplayType DisplayType { get; set; }

        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; OnPropertyChanged("Visibility"); }
        }

        public IOBTaskPaneItem Parent { get; set; }

        public object AssociatedData { get; set; }

        public IOBTaskPaneItem GetItem(string key)
        {
            foreach (IOBTaskPaneItem item in items)
            {
                // Depth-first in list order: a direct child is matched before its descendants, and
                // the first match wins.
                IOBTaskPaneItem found = item.Key == key ? item : item.GetItem(key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void Remove(IOBTaskPaneItem taskPaneItem)
        {
            items.Remove(taskPaneItem);
        }

        public void Remove(string key)
        {
            // Only direct children are searched. The ToList copy allows removing items while going
            // through them.
            foreach (IOBTaskPaneItem item in items.Where(x => x.Key == key).ToList())
            {
                items.Remove(item);
            }
        }

        protected virtual void OnClicked()
        {
            EventHandler<EventArgs> handler = Clicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private FrameworkElement CreateDisplayContent()
        {
            FrameworkElement element;
            if (IsRoot)
            {
                element = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = SubItemsPanel() };
            }
            else
            {
                switch (DisplayType)
                {
                    case TaskPaneItemDisplayType.Group:
                    case TaskPaneItemDisplayType.Parent:
                    case TaskPaneItemDisplayType.Header:
                        StackPanel subItems = SubItemsPanel();
                        // Sub items get normal weight, so only the header keeps the bold set on
                        // the expander.
                        TextElement.SetFontWeight(subItems, FontWeights.Normal);
                        Expander expander = new Expander { Content = subItems, Margin = new Thickness(2, 4, 2, 0), FontWeight = FontWeights.Bold };
                        expander.SetBinding(HeaderedContentControl.HeaderProperty, Bind("Content", BindingMode.OneWay));
                        expander.SetBinding(Expander.IsExpandedProperty, Bind("IsExpanded", BindingMode.TwoWay));
                        element = expander;
                        break;
                    case TaskPaneItemDisplayType.SimpleItem:
                    case TaskPaneItemDisplayType.Task:
                    case TaskPaneItemDisplayType.ClickableContent:
                        Hyperlink link = new Hyperlink();
                        link.Click += (sender, e) => OnClicked();
                        // A ContentPresenter inside the link lets Content be any object, not only
                        // text.
                        InlineUIContainer linkContent = new InlineUIContainer(new ContentPresenter());
                        BindingOperations.SetBinding(linkContent.Child, ContentPresenter.ContentProperty, Bind("Content", BindingMode.OneWay));
                        link.Inlines.Add(linkContent);
                        element = new TextBlock(link) { Margin = new Thickness(16, 2, 2, 2) };
                        break;
                    case TaskPaneItemDisplayType.SimpleCustomItem:
                        element = new ContentControl { Focusable = false };
                        element.SetBinding(ContentControl.ContentProperty, Bind("Content", BindingMode.OneWay));
                        break;
                    default:
                        // An item of another display type that has explicit content is shown like
                        // SimpleCustomItem. Otherwise it shows DisplayText only.
                        if (explicitDisplayContent != null)
                        {
                            goto case TaskPaneItemDisplayType.SimpleCustomItem;
                        }
                        TextBlock text = new TextBlock { Margin = new Thickness(16, 2, 2, 2) };
                        // Only WordWrappingPureDisplay wraps.
                        text.TextWrapping = DisplayType == TaskPaneItemDisplayType.WordWrappingPureDisplay ? TextWrapping.Wrap : TextWrapping.NoWrap;
                        text.SetBinding(TextBlock.TextProperty, Bind("DisplayText", BindingMode.OneWay));
                        element = text;
                        break;
                }
            }
            element.SetBinding(UIElement.VisibilityProperty, Bind("Visibility", BindingMode.OneWay));
            if (AutoID != null)
            {
                AutomationProperties.SetAutomationId(element, AutoID);
            }
            return element;
        }

        private StackPanel SubItemsPanel()
        {
            // Kept in a field so Items_CollectionChanged can rebuild it. Called only while
            // DisplayContent is being made.
            subItemsPanel = new StackPanel();
            foreach (IOBTaskPaneItem item in items)
            {
                subItemsPanel.Children.Add((UIElement)item.DisplayContent);
            }
            return subItemsPanel;
        }

        private Binding Bind(string path, BindingMode mode)
        {
            return new Binding(path) { Source = this, Mode = mode };
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before the panel exists nothing is needed, since it is built from the items current
            // at that time.
            if (subItemsPanel == null)
            {
                return;
            }
            // Cleared and re-added from each item's cached element, which keeps the order in step
            // with the list. An element must leave the panel before it can be added again.
            subItemsPanel.Children.Clear();
            foreach (IOBTaskPaneItem item in items)
            {
                subItemsPanel.Children.Add((UIElement)item.DisplayContent);
            }
        }
    }
}
