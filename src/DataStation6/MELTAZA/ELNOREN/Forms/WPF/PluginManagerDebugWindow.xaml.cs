/*
 * A debugging window that shows a plugin manager's internal state in tabs: plugins, the
 * information item tree, task pane contexts, the log, item types, the visual tree, cached users
 * and locks. The constructor copies the state into dependency properties so the XAML can bind to
 * it. Each refresh handler either reassigns one of those properties or rebinds a control, so the
 * view reads the current state again. The Visuals tab also exports every found data binding to a
 * temporary folder as PNG captures and an HTML summary. That export first needs the visual tree
 * wrapped into VisualItemWrapper nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Data;
using System.Data;
using System.Diagnostics;
using System.IO;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Tools;
using System.Threading;
using System.Windows.Threading;

namespace MELTAZA.ELNOREN.Forms.WPF
{
	/// <summary>
	/// Interaction logic for PluginManagerDebugWindow.xaml
	/// </summary>
	public partial class PluginManagerDebugWindow : Window
	{
		#region Private Data and Constructor
				
		/// <summary>
		/// Every tab reads its data from this manager, and each refresh button queries it again.
		/// </summary>
		private DSPluginManager pluginManager;

		/// <summary>
		/// The single image viewer this window reuses. It is replaced only when it is null or no
		/// longer visible.
		/// </summary>
		private BitmapViewWindow bitmapViewWindow;

		/// <summary>
		/// A running counter for VisualItemWrapper IDs. RefreshRootVisualWrapper resets it to zero,
		/// so IDs are unique within one wrapping pass only.
		/// </summary>
		private int latestVisualID;

		/// <summary>
		/// InitializeComponent must run first so the named controls exist before the bound
		/// properties below are set. PluginViewableItems is not filled here; it stays null until
		/// the refresh button is pressed or the manager's Plugins collection changes.
		/// </summary>
		public PluginManagerDebugWindow(DSPluginManager pluginManager)
        {
            InitializeComponent();

            this.pluginManager = pluginManager;

            this.SharedActionLog = DSPluginActionLogFactory.GetDSPluginActionLogInstance();
            this.RootInformationItem = pluginManager.InformationManager.RootItem;
			this.TaskPaneManager = OBTaskPaneManager.GetInstance();
			this.LogFilePath = OBLogger.OBLogPath;
			this.InformationItemTypes = pluginManager.InformationManager.InformationTypeProvider.AllInformationItemTypes;

			this.CachedUsers = pluginManager.InformationManager.CachedUserDetails;
			RefreshLocalLocksList();

			// Any add or remove in the manager's plugin collection rebuilds the whole list.
			pluginManager.Plugins.CollectionChanged += Plugins_CollectionChanged;
		}

		private void Plugins_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			PopulatePluginsList();
		}		

		#endregion

		#region Plugins Tab

		private void btnRefreshPlugins_Click(object sender, RoutedEventArgs e)
		{
			PopulatePluginsList();		
		}

		/// <summary>
		/// A new list instance is built and then assigned. Replacing the property, rather than
		/// editing the old list, is what makes the bound view notice the change.
		/// </summary>
		private void PopulatePluginsList()
		{
			this.PluginViewableItems = new PluginViewableItemList();
			foreach (IDSPlugin plugin in this.pluginManager.Plugins)
			{
				this.PluginViewableItems.Add(new PluginListWrapper(plugin, this.pluginManager));
			}		
		}

		#endregion

		#region Information Manager Tab

		public static readonly DependencyProperty SharedActionLogProperty =
			DependencyProperty.Register(
			"SharedActionLog",
			typeof(IDSPluginActionLog),
			typeof(PluginManagerDebugWindow)
			);		

		public IDSPluginActionLog SharedActionLog
		{
			get
			{
				return (IDSPluginActionLog)GetValue(SharedActionLogProperty);
			}
			set
			{
				SetValue(SharedActionLogProperty, value);
			}
		}

		public static readonly DependencyProperty PluginViewableItemsProperty =
			DependencyProperty.Register(
			"PluginViewableItems",
			typeof(PluginViewableItemList),
			typeof(PluginManagerDebugWindow)
			);

		public PluginViewableItemList PluginViewableItems
		{
			get
			{
				return (PluginViewableItemList)GetValue(PluginViewableItemsProperty);
			}
			set
			{
				SetValue(PluginViewableItemsProperty, value);
			}
		}

		public static readonly DependencyProperty RootInformationItemProperty =
			DependencyProperty.Register(
			"RootInformationItem",
			typeof(IInformationItem),
			typeof(PluginManagerDebugWindow)
			);

		public IInformationItem RootInformationItem
		{
			get
			{
				return (IInformationItem)GetValue(RootInformationItemProperty);				
			}
			set
			{
				SetValue(RootInformationItemProperty, value);
			}
		}

		private void btnRefreshInformationManager_Click(object sender, RoutedEventArgs e)
		{
			// The saved expression is null if ItemsSource has no binding, and ParentBinding would
			// then throw. The list therefore must be bound in XAML.
			BindingExpression expression = this.tvInformationItems.GetBindingExpression(TreeView.ItemsSourceProperty);
			// Binding to an empty path points ItemsSource at the DataContext for a moment.
			// Restoring the saved Binding on the next line makes WPF read the source again and
			// rebuild the tree from the current items.
			this.tvInformationItems.SetBinding(TreeView.ItemsSourceProperty, "");
			this.tvInformationItems.SetBinding(TreeView.ItemsSourceProperty, expression.ParentBinding);
		}

		/// <summary>
		/// Accepts pending changes on the whole information tree, starting at its root. The root
		/// must implement IDirtiable or the cast throws.
		/// </summary>
		private void btnAcceptChanges_Click(object sender, RoutedEventArgs e)
		{
			((IDirtiable)this.pluginManager.InformationManager.RootItem).AcceptChanges();
		}

		#endregion

		#region Task Pane Debug Tab

		public static readonly DependencyProperty TaskPaneManagerProperty =
			DependencyProperty.Register(
			"TaskPaneManager",
			typeof(IOBTaskPaneManager),
			typeof(PluginManagerDebugWindow)
			);

		public IOBTaskPaneManager TaskPaneManager
		{
			get
			{
				return (IOBTaskPaneManager)GetValue(TaskPaneManagerProperty);
			}
			set
			{
				SetValue(TaskPaneManagerProperty, value);
			}
		}

		private void btnRefreshTaskPaneContexts_Click(object sender, RoutedEventArgs e)
		{
			// Uses the same unbind-and-rebind step as the information tree. It forces the ListBox
			// to read the task pane contexts again.
			BindingExpression expression = this.lbTaskPaneContexts.GetBindingExpression(ListBox.ItemsSourceProperty);
			this.lbTaskPaneContexts.SetBinding(ListBox.ItemsSourceProperty, "");
			this.lbTaskPaneContexts.SetBinding(ListBox.ItemsSourceProperty, expression.ParentBinding);			
		}

		#endregion

		#region OB Log Tab

		public static readonly DependencyProperty LogFilePathProperty =
			DependencyProperty.Register(
			"LogFilePath",
			typeof(string),
			typeof(PluginManagerDebugWindow)
			);

		public string LogFilePath
		{
			get
			{
				return (string)GetValue(LogFilePathProperty);
			}
			set
			{
				SetValue(LogFilePathProperty, value);
			}
		}

		/// <summary>
		/// The changed callback runs only when the value actually changes. Setting true twice
		/// therefore cannot subscribe the log handler twice.
		/// </summary>
		public static readonly DependencyProperty WatchLogFileProperty =
			DependencyProperty.Register(
			"WatchLogFile",
			typeof(bool),
			typeof(PluginManagerDebugWindow),
			new FrameworkPropertyMetadata(
				new PropertyChangedCallback(WatchLogFilePropertyChanged)
				)
			);

		public bool WatchLogFile
		{
			get
			{
				return (bool)GetValue(WatchLogFileProperty);
			}
			set
			{
				SetValue(WatchLogFileProperty, value);
			}
		}

		/// <summary>
		/// The window instance is recovered from the sender, because the callback is static and
		/// shared by every instance.
		/// </summary>
		private static void WatchLogFilePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PluginManagerDebugWindow pluginManager = d as PluginManagerDebugWindow;
			pluginManager.RefreshLogWatcher();
		}

		public static readonly DependencyProperty LogSeverityProperty =
			DependencyProperty.Register(
			"LogSeverity",
			typeof(int),
			typeof(PluginManagerDebugWindow),
			new FrameworkPropertyMetadata(
				new PropertyChangedCallback(LogSeverityPropertyChanged)
				)
			);

		public int LogSeverity
		{
			get
			{
				return (int)GetValue(LogSeverityProperty);
			}
			set
			{
				SetValue(LogSeverityProperty, value);
			}
		}

		/// <summary>
		/// OBLogger.LogSeverityLevel is static, so this setting reaches beyond this window and
		/// affects all logging through OBLogger.
		/// </summary>
		private static void LogSeverityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			OBLogger.LogSeverityLevel = (int)e.NewValue;
		}

		/// <summary>
		/// WatchLogFile true subscribes to OBLogger.Logged and false unsubscribes, so log lines
		/// reach LoggedItems only while watching is on.
		/// </summary>
		private void RefreshLogWatcher()
		{
			if (this.WatchLogFile)
			{
				OBLogger.Logged += OBLogger_Logged;
			}
			else
			{
				OBLogger.Logged -= OBLogger_Logged;
			}
		}

		/// <summary>
		/// Copies the event's heading, message, severity and timestamp into a new OBLogItem and
		/// appends it to the current LoggedItems collection.
		/// </summary>
		private void OBLogger_Logged(object sender, LoggedEventArgs e)
		{
			OBLogItem logItem = new OBLogItem()
				{ 
					Header = e.Heading, 
					Message = e.Message, 
					Severity = e.Severity, 
					Timestamp = e.Timestamp
				};
			this.LoggedItems.Add(logItem);
		}		

		/// <summary>
		/// Opens the log file with the shell's default program for it. The label text is used only
		/// when it is non-empty and names an existing file.
		/// </summary>
		private void lblOBLogPath_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			string logPath = this.lblOBLogPath.Content as string;
			if (!String.IsNullOrEmpty(logPath) && File.Exists(logPath))
			{
				Process.Start(logPath);
			}
		}

		#endregion

		#region Item Types Tab

		public static readonly DependencyProperty InformationItemTypesProperty =
			DependencyProperty.Register(
			"InformationItemTypes",
			typeof(IEnumerable<IInformationItemType>),
			typeof(PluginManagerDebugWindow)
			);

		public IEnumerable<IInformationItemType> InformationItemTypes
		{
			get
			{
				return (IEnumerable<IInformationItemType>)GetValue(InformationItemTypesProperty);
			}
			set
			{
				SetValue(InformationItemTypesProperty, value);
			}
		}

		/// <summary>
		/// Reassigning the property makes bound views read the type list again.
		/// </summary>
		private void btnRefreshItemTypes_Click(object sender, RoutedEventArgs e)
		{
			this.InformationItemTypes = this.pluginManager.InformationManager.InformationTypeProvider.AllInformationItemTypes;
		}

		#endregion

		#region Visuals Tab

		/// <summary>
		/// The top of the tree that the Visuals tab walks. If it is null, the root wrapper gets no
		/// children and no thumbnails.
		/// </summary>
		public static readonly DependencyProperty RootVisualProperty =
			DependencyProperty.Register(
			"RootVisual",
			typeof(Visual),
			typeof(PluginManagerDebugWindow)
			);

		public Visual RootVisual
		{
			get
			{
				return (Visual)GetValue(RootVisualProperty);
			}
			set
			{
				SetValue(RootVisualProperty, value);
			}
		}

		public static readonly DependencyProperty RootVisualWrapperProperty =
			DependencyProperty.Register(
			"RootVisualWrapper",
			typeof(VisualItemWrapper),
			typeof(PluginManagerDebugWindow)
			);

		public VisualItemWrapper RootVisualWrapper
		{
			get
			{
				return (VisualItemWrapper)GetValue(RootVisualWrapperProperty);
			}
			set
			{
				SetValue(RootVisualWrapperProperty, value);
			}
		}

		private void btnRefreshVisuals_Click(object sender, RoutedEventArgs e)
		{
			RefreshRootVisualWrapper();
		}

		/// <summary>
		/// Rebuilds the whole wrapper tree from RootVisual. IDs are given in depth-first pre-order:
		/// the root gets 0, its first child 1, that child's first child 2, and so on.
		/// </summary>
		private void RefreshRootVisualWrapper()
		{
			this.latestVisualID = 0;
			VisualItemWrapper rootWrapper = new VisualItemWrapper();
			rootWrapper.Visual = this.RootVisual;
            // The post-increment gives the root 0 and leaves the counter at 1 for the first child.
            rootWrapper.VisualID = this.latestVisualID++;
			WrapVisualChildren(rootWrapper);
			this.RootVisualWrapper = rootWrapper;
		}

		/// <summary>
		/// With no wrapper selected, the tree is rebuilt first so that RootVisualWrapper is
		/// current. The export then starts from it.
		/// </summary>
		private void btnOutputBindings_Click(object sender, RoutedEventArgs e)
		{
			// if there was no selection then use the root visual as default
			if (tvVisuals.SelectedItem == null || !(tvVisuals.SelectedItem is VisualItemWrapper))
			{
				RefreshRootVisualWrapper();
			}

			// output to a folder			
			string targetDir = Path.GetTempPath();
			// The folder name carries the local time down to the second. Two exports in the same
			// second share one folder, but the GUID in each image name keeps the files apart.
			targetDir = Path.Combine(targetDir, "ExportedBindings_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			if (!Directory.Exists(targetDir))
			{
				Directory.CreateDirectory(targetDir);
			}
			
			// The five columns here are exactly the ones the HTML writer reads by name. Adding a
			// column needs a matching cell there.
			DataSet dataSet = new DataSet();
			DataTable dt = new DataTable("Bindings");
			dt.Columns.Add("ID", typeof(string));
			dt.Columns.Add("Binding", typeof(string));
			dt.Columns.Add("Property", typeof(string));
			dt.Columns.Add("VisualInContextFilename", typeof(string));
			dt.Columns.Add("Notes", typeof(string));
			dataSet.Tables.Add(dt);

			VisualItemWrapper startingWrapper = this.RootVisualWrapper;
			if (tvVisuals.SelectedItem != null && tvVisuals.SelectedItem is VisualItemWrapper)
			{
				startingWrapper = tvVisuals.SelectedItem as VisualItemWrapper;
			}
			// The first call passes a null grouping wrapper, so the starting element itself never
			// gets a row. Only its descendants can be exported.
			ExportBindingsToDataTable(startingWrapper, null, dt, targetDir);
			ExportDataTableToHTML(dt, targetDir, true);
		}

		/// <summary>
		/// Writes BindingsSummary.html into outputDir, with one table row per data row. Images are
		/// linked by bare file name, so the HTML must stay beside the PNGs.
		/// </summary>
		private void ExportDataTableToHTML(DataTable dt, string outputDir, bool openImmediately=false)
		{
			// generate the htmlspec 
			string specStr = "<BODY><TABLE Border='1'>";
			foreach (DataRow dr in dt.Rows)
			{
				specStr += System.Environment.NewLine + "<TR>";

				specStr += System.Environment.NewLine + "<TD VAlign='Middle'>" +
						dr["ID"] +
						"</TD>";
				specStr += "<TD VAlign='Middle'>" +						
						dr["Binding"] +
						"</TD>";
				specStr += "<TD VAlign='Middle'>" +						
						dr["Property"] +
						"</TD>";
				// A row with no capture holds DBNull in this column. DBNull concatenates as an
				// empty string, so the IMG gets an empty SRC.
				specStr += "<TD VAlign='Middle'><IMG SRC='" +						
						dr["VisualInContextFilename"] +
						"'/></TD>";
				specStr += "<TD VAlign='Middle'>" +						
						dr["Notes"] +
						"</TD>";

				specStr += System.Environment.NewLine + "</TR>";
			}
			specStr += System.Environment.NewLine + "</TABLE></BODY>";

			string htmlPath = System.IO.Path.Combine(outputDir, "BindingsSummary.html");
			System.IO.File.WriteAllText(htmlPath, specStr);

			// open it so its viewable immediately if flag is set
			if (openImmediately)
			{
				// Opens the file through its shell association. The button always passes true, so
				// the message box branch runs only for other callers.
				Process.Start(htmlPath);
			}
			else
			{
				MessageBox.Show("Exported to: " + htmlPath);
			}
		}

		/// <summary>
		/// Walks the wrapper tree and tracks the nearest ancestor that is a DocumentEditor,
		/// FlipPanel, Expander or Window. A FrameworkElement is exported only once such an ancestor
		/// exists. For example, a TextBox inside an Expander inside a Window is captured against
		/// the Expander, while elements with no such ancestor below the start add no row.
		/// </summary>
		private void ExportBindingsToDataTable(VisualItemWrapper visualWrapper, VisualItemWrapper usefulGroupWrapper, DataTable dt, string targetDir)
		{
			// if the visual passed in is a framework element, then use usefulGroupWrapper to export a screenshot of context
			FrameworkElement element = visualWrapper.Visual as FrameworkElement;
			if (element != null && usefulGroupWrapper != null)
			{
				ExportBindingsToDataTable(element, usefulGroupWrapper.Visual, dt, targetDir);
			}

			// now iterate over all the children (regardless of whether this element is framework element or not
			foreach (VisualItemWrapper childWrapper in visualWrapper.Children)
			{
				// the set the UsefulGroupWrapper for the childrem
				Visual visualRef = visualWrapper.Visual;
				// The test is on the parent's visual. Children of a grouping control therefore
				// take it as their group, and everything deeper keeps it until another grouping
				// control is met.
				if (visualRef is DocumentEditor || visualRef is FlipPanel || visualRef is Expander || visualRef is Window)
				{
					// use the parent if the visualwrapper being passed in is a DocumentEditor or FlipPanel or Expander
					// because top-level rapper will be too big and bottom-level wrapper may be too small
					// but ideally, this should use the parent if it's bigger than this, but that's too
					// much effort right now ...
					ExportBindingsToDataTable(childWrapper, visualWrapper, dt, targetDir);
				}
				else
				{
					ExportBindingsToDataTable(childWrapper, usefulGroupWrapper, dt, targetDir);
				}
			}

		}

		/// <summary>
		/// Only NumericTextBox, TextBox, ToggleButton and ComboBox produce a row; other elements
		/// add nothing. Each branch highlights the control, captures the grouping visual, restores
		/// the original look and then adds the row.
		/// </summary>
		private void ExportBindingsToDataTable(FrameworkElement element, Visual usefulGroupingVisual, DataTable dt, string targetDir)
		{
			// first check if we have the binding
			if (element is NumericTextBox)
			{
				NumericTextBox numericTextBox = element as NumericTextBox;
				System.Drawing.Bitmap image = null;
				// For this control the element Name goes into the ID column and Fieldname into the
				// Binding column, with "FieldName" as the property.
				string id = numericTextBox.Fieldname;
				string name = element.Name;

				if (id == "LLProsAboveKneeMLRamus")
				{
					Console.WriteLine("test");
				}

				// put the background to be green, so its more obvious
				Brush oldBrush = ((Control)numericTextBox).Background;
				((Control)numericTextBox).Background = System.Windows.Media.Brushes.Green;
				// The pause and the message pumping let the green highlight render before the
				// capture. The old brush is put back only after the image is taken.
				Thread.Sleep(100);
				System.Windows.Forms.Application.DoEvents();
				image = GetBitmapForUIElement(usefulGroupingVisual as UIElement);
				((Control)numericTextBox).Background = oldBrush;

				// export the grab
				ExportBindingsToDataTable(name, id, "FieldName", "", image, dt, targetDir);
			}
			else if (element is TextBox)
			{
				TextBox textBox = element as TextBox;
				System.Drawing.Bitmap image = null;
				
				string bindingText = "";
				string name = element.Name;
				// Only a Binding with a path gives text. Other cases leave an empty Binding
				// column, but a row and a capture are still produced.
				BindingExpression expression = textBox.GetBindingExpression(TextBox.TextProperty);
				if (expression != null && expression.ParentBinding != null && expression.ParentBinding.Path != null)
				{
					bindingText = expression.ParentBinding.Path.Path;
				}

				// put the background to be green, so its more obvious
				Brush oldBrush = textBox.Background;
				textBox.Background = System.Windows.Media.Brushes.Green;
				Thread.Sleep(100);
				System.Windows.Forms.Application.DoEvents();
				image = GetBitmapForUIElement(usefulGroupingVisual as UIElement);
				textBox.Background = oldBrush;

				// export the grab
				ExportBindingsToDataTable(name, bindingText, "Text", "", image, dt, targetDir);

			}
			else if (element is ToggleButton)
			{
				ToggleButton toggleButton = element as ToggleButton;
				System.Drawing.Bitmap image = null;

				string bindingText = "";
				string name = element.Name;
				BindingExpression expression = toggleButton.GetBindingExpression(ToggleButton.IsCheckedProperty);
				if (expression != null && expression.ParentBinding != null && expression.ParentBinding.Path != null)
				{
					bindingText = expression.ParentBinding.Path.Path;
				}

				// highlight in green, so its more obvious
				Brush oldForeground = toggleButton.Foreground;
				FontWeight oldFontWeight = toggleButton.FontWeight;
				Brush oldBackground = toggleButton.Background;
				// Check boxes and radio buttons are marked with green bold text. Other toggle
				// buttons get a green background. All three old values are saved, but only the
				// ones changed are restored.
				if (toggleButton is CheckBox || toggleButton is RadioButton)
				{
					toggleButton.Foreground = System.Windows.Media.Brushes.Green;
					toggleButton.FontWeight = FontWeights.Bold;
				}
				else
				{
					toggleButton.Background = System.Windows.Media.Brushes.Green;
				}
				Thread.Sleep(100);
				System.Windows.Forms.Application.DoEvents();
				image = GetBitmapForUIElement(usefulGroupingVisual as UIElement);
				if (toggleButton is CheckBox || toggleButton is RadioButton)
				{
					toggleButton.Foreground = oldForeground;
					toggleButton.FontWeight = oldFontWeight;
				}
				else
				{
					toggleButton.Background = oldBackground;
				}

				// export the grab
				ExportBindingsToDataTable(name, bindingText, "IsChecked", "", image, dt, targetDir);
			}
			else if (element is ComboBox)
			{
				ComboBox comboBox = element as ComboBox;
				System.Drawing.Bitmap image = null;

				string bindingText = "";
				string name = element.Name;
				BindingExpression expression = comboBox.GetBindingExpression(Selector.SelectedItemProperty);
				if (expression != null && expression.ParentBinding != null && expression.ParentBinding.Path != null)
				{
					bindingText = expression.ParentBinding.Path.Path;
				}

				// put the background to be green, so its more obvious
				Brush oldBackground = comboBox.Background;
				comboBox.Background = System.Windows.Media.Brushes.Green;
				Thread.Sleep(100);
				System.Windows.Forms.Application.DoEvents();
				image = GetBitmapForUIElement(usefulGroupingVisual as UIElement);
				comboBox.Background = oldBackground;

				// generate a list of items to notes
				string notes = " (";
				// Only ComboBoxItem entries are listed, as Tag:Content pairs. Items Tag 1/Yes and
				// Tag 2/No give " (1:Yes; 2:No; )", and a box with no such items gives " ()".
				foreach (object comboBoxItem in comboBox.Items)
				{
					if (comboBoxItem is ComboBoxItem)
					{
						notes += ((comboBoxItem as ComboBoxItem).Tag + ":" + (comboBoxItem as ComboBoxItem).Content + "; ");
					}
				}
				notes += ")";
				// export the grab
				ExportBindingsToDataTable(name, bindingText, "SelectedItem", notes, image, dt, targetDir);
			}
		}

		/// <summary>
		/// Saves the capture as a PNG in targetDir and adds one row to dt. When the capture is
		/// null, no file is written and the filename column is left unset.
		/// </summary>
		private void ExportBindingsToDataTable(string id, string bindingText, string property, string notes, System.Drawing.Bitmap visualInContext, DataTable dt, string targetDir)
		{		
			DataRow dr = dt.NewRow();

			// The GUID keeps names unique even when id is empty or repeated. An unnamed TextBox,
			// for example, gives "_Text_<guid>.png".
			string visualFilename = id + "_" + property + "_" + System.Guid.NewGuid().ToString() + ".png";
			string visualPath = System.IO.Path.Combine(targetDir, visualFilename);
			if (visualInContext != null)
			{
				visualInContext.Save(visualPath);
			}

			dr["ID"] = id;
			dr["Binding"] = bindingText;			
			dr["Property"] = property;
			dr["Notes"] = notes;
			if (visualInContext != null)
			{
				dr["VisualInContextFilename"] = visualFilename;
			}
			dt.Rows.Add(dr);
		}

		/// <summary>
		/// Returns null when the grouping visual is not a UIElement, which leads to a row with no
		/// image.
		/// </summary>
		private System.Drawing.Bitmap GetBitmapForUIElement(UIElement uiElement)
		{
			if (uiElement != null)
			{
				return OBViewUtilities.GetPngImage(uiElement, 1d);
			}

			return null;
		}

		/// <summary>
		/// Recursively wraps every child Visual, gives each the next ID and renders a thumbnail
		/// before going deeper. Children that are not Visuals, such as 3D visuals, are skipped
		/// along with their subtrees.
		/// </summary>
		private void WrapVisualChildren(VisualItemWrapper visualWrapper)
		{
			if (visualWrapper != null && visualWrapper.Visual != null)
			{
				int child_num = VisualTreeHelper.GetChildrenCount(visualWrapper.Visual);

				for (int i = 0; i < child_num; i++)
				{
					Visual childVisual = VisualTreeHelper.GetChild(visualWrapper.Visual, i) as Visual;
					if (childVisual != null)
					{
						VisualItemWrapper childWrapper = new VisualItemWrapper();
						childWrapper.Visual = childVisual;
                        childWrapper.VisualID = this.latestVisualID++;

						// generate the thumbnail						
						Rect bounds = VisualTreeHelper.GetDescendantBounds(childVisual);
						// Descendant bounds are truncated to whole pixels for the render size.
						// When the render returns null, the wrapper simply has no thumbnail.
						System.Drawing.Bitmap drawingBitmap = OBViewUtilities.RenderVisualToBitmap(childVisual, 
							(int)bounds.Width, (int)bounds.Height);
						if (drawingBitmap != null)
						{
							childWrapper.Thumbnail = OBViewUtilities.ConvertToBitmapSource(drawingBitmap);
						}
						
						visualWrapper.Children.Add(childWrapper);
						WrapVisualChildren(childWrapper);
					}
				}
			}
		}

		/// <summary>
		/// Creates a new owned viewer only when none is visible, so repeated clicks reuse one
		/// window. Ownership closes it together with this window.
		/// </summary>
		private void btnShowImageViewer_Click(object sender, RoutedEventArgs e)
		{
			if (bitmapViewWindow == null || !bitmapViewWindow.IsVisible)
			{
				this.bitmapViewWindow = new BitmapViewWindow();
				this.bitmapViewWindow.Owner = this;
				this.bitmapViewWindow.Show();
			}

			ShowCurrentVisual();					
		}

		/// <summary>
		/// Does nothing unless the viewer is open and the selected tree item is a wrapper. A
		/// wrapper without a thumbnail passes null to the viewer.
		/// </summary>
		private void ShowCurrentVisual()
		{
			if (this.bitmapViewWindow != null && this.bitmapViewWindow.IsVisible)
			{
				VisualItemWrapper selectedVisual = tvVisuals.SelectedItem as VisualItemWrapper;
				if (selectedVisual != null)
				{
					this.bitmapViewWindow.BitmapSource = selectedVisual.Thumbnail;
				}
			}
		}

		private void tvVisuals_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			ShowCurrentVisual();
		}

		#endregion		

		#region Users List Tab

		public static readonly DependencyProperty CachedUsersProperty =
					DependencyProperty.Register(
					"CachedUsers",
					typeof(IList<IOBUser>),
					typeof(PluginManagerDebugWindow)
					);

		public IList<IOBUser> CachedUsers
		{
			get
			{
				return (IList<IOBUser>)GetValue(CachedUsersProperty);
			}
			set
			{
				SetValue(CachedUsersProperty, value);
			}
		}

		private void btnRefreshUsersList_Click(object sender, RoutedEventArgs e)
		{
			this.CachedUsers = this.pluginManager.InformationManager.CachedUserDetails;
		}

		#endregion

		#region Output Window / Logged Items
		/// <summary>
		/// The default value is one collection created when the property is registered. Log items
		/// are added to it until another collection is assigned.
		/// </summary>
		public static readonly DependencyProperty LoggedItemsProperty =
					DependencyProperty.Register(
					"LoggedItems",
					typeof(ObservableCollection<OBLogItem>),
					typeof(PluginManagerDebugWindow),
					new FrameworkPropertyMetadata(new ObservableCollection<OBLogItem>())
					);

		public ObservableCollection<OBLogItem> LoggedItems
		{
			get
			{
				return (ObservableCollection<OBLogItem>)GetValue(LoggedItemsProperty);
			}
			set
			{
				SetValue(LoggedItemsProperty, value);
			}
		}
		#endregion

		#region Locks Tab

		public static readonly DependencyProperty LocalLocksProperty =
			DependencyProperty.Register(
			"LocalLocks",
			typeof(IList<string>),
			typeof(PluginManagerDebugWindow)
			);

		public IList<string> LocalLocks
		{
			get
			{
				return (IList<string>)GetValue(LocalLocksProperty);
			}
			set
			{
				SetValue(LocalLocksProperty, value);
			}
		}

		public static readonly DependencyProperty AllLocksProperty =
			DependencyProperty.Register(
			"AllLocks",
			typeof(Dictionary<string,Guid>),
			typeof(PluginManagerDebugWindow)
			);

		public Dictionary<string, Guid> AllLocks
		{
			get
			{
				return (Dictionary<string, Guid>)GetValue(AllLocksProperty);
			}
			set
			{
				SetValue(AllLocksProperty, value);
			}
		}

		private void btnRefreshLocksList_Click(object sender, RoutedEventArgs e)
		{
			RefreshLocalLocksList();
		}

		private void btnRefreshAllLocksList_Click(object sender, RoutedEventArgs e)
		{
			RefreshAllLocksList();
		}

		/// <summary>
		/// The lock names are copied into a new List, so the bound property always receives a fresh
		/// instance.
		/// </summary>
		private void RefreshLocalLocksList()
		{
			this.LocalLocks = new List<string>(pluginManager.InformationManager.GetLocalLocksList());
		}

		/// <summary>
		/// The dictionary from the manager is assigned as returned, without copying.
		/// </summary>
		private void RefreshAllLocksList()
		{
			this.AllLocks = pluginManager.InformationManager.GetAllLocksList();
		}		

		#endregion

		private static Action EmptyDelegate = delegate() { };
	}
}
