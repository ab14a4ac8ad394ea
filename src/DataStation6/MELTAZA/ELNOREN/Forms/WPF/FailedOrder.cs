/*
 * Settable record of four values for a failed order; the date is kept as text.
 */
using System;
namespace MELTAZA.ELNOREN.Forms.WPF
{
  public class FailedOrder
  {
    public String FileName { get; set; }
    public Guid OrderGuid { get; set; }
    public String Reference { get; set; }
    public string Date { get; set; }
  }
}
