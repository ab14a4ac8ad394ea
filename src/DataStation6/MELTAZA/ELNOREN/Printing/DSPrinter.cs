using System.Printing;
using System.Windows;

namespace MELTAZA.ELNOREN.Printing
{
    /// <summary>
    /// The printer a report is laid out for: its queue, its ticket and the page sizes they give.
    /// </summary>
    public class DSPrinter
    {
        // A4 at 96 dpi, used when there is no printer or it reports no size.
        public static readonly Size DefaultPageSize = new Size(793.7, 1122.5);

        public PrintQueue PrintQueue { get; set; }
        public PrintTicket PrintTicket { get; set; }

        public Size DefaultPageSize96
        {
            get
            {
                PageMediaSize media = PrintTicket != null ? PrintTicket.PageMediaSize : null;
                if (media != null && media.Width.HasValue && media.Height.HasValue)
                {
                    if (PrintTicket.PageOrientation == PageOrientation.Landscape)
                        return new Size(media.Height.Value, media.Width.Value);
                    return new Size(media.Width.Value, media.Height.Value);
                }
                return DefaultPageSize;
            }
        }

        /// <summary>The part of the page the printer can print on, in 1/96 inch.</summary>
        public Rect DefaultPageImageableArea
        {
            get
            {
                Size page = DefaultPageSize96;
                if (PrintQueue != null)
                {
                    try
                    {
                        PrintCapabilities caps = PrintQueue.GetPrintCapabilities(PrintTicket);
                        PageImageableArea area = caps.PageImageableArea;
                        if (area != null && area.ExtentWidth > 0 && area.ExtentHeight > 0)
                            return new Rect(area.OriginWidth, area.OriginHeight, area.ExtentWidth, area.ExtentHeight);
                    }
                    catch (PrintQueueException)
                    {
                    }
                }
                // Without a printer: a 48 unit (half inch) margin all round.
                return new Rect(48, 48, page.Width - 96, page.Height - 96);
            }
        }
    }
}
