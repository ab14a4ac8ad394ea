using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using MELTAZA.ELNOREN.Printing.Extensions;

namespace MELTAZA.ELNOREN.Printing
{
    /// <summary>
    /// A fixed document sized for a printer. Each page holds the "Page" template: a "PageTemplate"
    /// root with a "StandardHeader" and a "StandardFooter" panel, the "PageNumber" and
    /// "MainDateText" texts, and the page's content in between.
    /// </summary>
    public class DSFixedDocument : FixedDocument
    {
        public static DSFixedDocument CreateFixedDocument(DSPrinter printer)
        {
            DSFixedDocument document = new DSFixedDocument();
            document.DocumentPaginator.PageSize = printer.DefaultPageSize96;
            return document;
        }

        public static FlowDocument CreateFlowDocument(DSPrinter printer)
        {
            Size page = printer.DefaultPageSize96;
            Rect area = printer.DefaultPageImageableArea;
            FlowDocument document = new FlowDocument();
            document.PageWidth = page.Width;
            document.PageHeight = page.Height;
            document.PagePadding = new Thickness(area.Left, area.Top, page.Width - area.Right, page.Height - area.Bottom);
            document.ColumnWidth = double.PositiveInfinity;
            return document;
        }

        /// <summary>
        /// Adds a page made from the page template (from resourcesRoot when it holds one) with
        /// the element as its content, shifted by the site's margins.
        /// </summary>
        public static void AddTemplateToFixedPage(FixedDocument document, FrameworkElement element,
            DSPrinter printer, double leftMargin, double topMargin, string resourcesRoot)
        {
            Size pageSize = printer.DefaultPageSize96;
            Rect area = printer.DefaultPageImageableArea;

            FixedPage page = new FixedPage();
            page.Width = pageSize.Width;
            page.Height = pageSize.Height;

            FrameworkElement template = new LoadPrintTemplates("Page", typeof(DSFixedDocument).Assembly, resourcesRoot).NewTemplateObject;
            template.Width = area.Width;
            template.Height = area.Height;
            FixedPage.SetLeft(template, area.Left + leftMargin);
            FixedPage.SetTop(template, area.Top + topMargin);

            Panel body = template.FindName("PageContent") as Panel;
            if (body != null)
                body.Children.Add(element);
            page.Children.Add(template);

            page.Measure(pageSize);
            page.Arrange(new Rect(pageSize));
            page.UpdateLayout();

            PageContent content = new PageContent();
            ((IAddChild)content).AddChild(page);
            document.Pages.Add(content);
        }
    }
}
