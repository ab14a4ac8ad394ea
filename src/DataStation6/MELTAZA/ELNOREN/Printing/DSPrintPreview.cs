/*
 * Opens a modal preview window around the report's fixed document, with a toolbar whose buttons
 * drive the DocumentViewer's zoom and fit commands. The Print button and the Print command both go
 * through Print, so the report's own queue and ticket are used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELTAZA.ELNOREN.Printing
{
    /// <summary>
    /// A window that shows a report's fixed document with print, zoom and page-fit buttons.
    /// Print sends the document to the report's printer.
    /// </summary>
    public static class DSPrintPreview
    {
        public static void PrintPreview(IOBPrintReport printReport, string title, string printText,
            string zoomInText, string zoomOutText, string fitWidthText, string wholePageText, string twoPagesText)
        {
            // Without a report or a document, no window opens.
            if (printReport == null || printReport.PrintDocument == null)
                return;

            DocumentViewer viewer = new DocumentViewer();
            viewer.Document = printReport.PrintDocument;

            ToolBar bar = new ToolBar();
            bar.Items.Add(Button(printText, (s, e) => Print(printReport)));
            bar.Items.Add(Button(zoomInText, (s, e) => viewer.IncreaseZoom()));
            bar.Items.Add(Button(zoomOutText, (s, e) => viewer.DecreaseZoom()));
            bar.Items.Add(Button(fitWidthText, (s, e) => viewer.FitToWidth()));
            bar.Items.Add(Button(wholePageText, (s, e) => viewer.FitToHeight()));
            bar.Items.Add(Button(twoPagesText, (s, e) => viewer.FitToMaxPagesAcross(2)));

            // The viewer is added last, so the DockPanel fills the space under the docked toolbar
            // with it.
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            panel.Children.Add(bar);
            panel.Children.Add(viewer);
            // The viewer's own toolbar would print without the chosen printer: only ours stays.
            viewer.CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, (s, e) => Print(printReport)));

            Window window = new Window();
            window.Title = title;
            window.Content = panel;
            window.Width = 900;
            window.Height = 1000;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Only a visible main window becomes the owner, because WPF refuses an owner window
            // that has not been shown.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                window.Owner = Application.Current.MainWindow;
            // ShowDialog blocks until the preview is closed.
            window.ShowDialog();
        }

        private static Button Button(string text, RoutedEventHandler click)
        {
            Button button = new Button();
            button.Content = text;
            button.Margin = new Thickness(2);
            button.Click += click;
            return button;
        }

        public static void Print(IOBPrintReport printReport)
        {
            // The dialog is never shown. Its queue and ticket come from the report when they are
            // set, otherwise the dialog's defaults apply, and the document is sent at once under
            // the job name "DataStation".
            PrintDialog dialog = new PrintDialog();
            if (printReport.PrintQueue != null)
                dialog.PrintQueue = printReport.PrintQueue;
            if (printReport.PrintTicket != null)
                dialog.PrintTicket = printReport.PrintTicket;
            dialog.PrintDocument(printReport.PrintDocument.DocumentPaginator, "DataStation");
        }
    }
}
