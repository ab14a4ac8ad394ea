using System;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.Details
{
  public partial class DetailsControl : System.Windows.Forms.UserControl
  {
    public DetailsControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // This is attached after InitializeComponent, so the CE mark keeps its designer position
      // until the first resize.
      this.SizeChanged += new System.EventHandler(DetailsControl_SizeChanged);
    }

    private void DetailsControl_SizeChanged(object sender, EventArgs e)
    {
      var client = ClientRectangle;

      pbxCE.Width = 49;
      pbxCE.Height = 36;
      
      // Keeps the mark 40 px from the right edge; at width 460, Left = 460 - 49 - 40 = 371.
      pbxCE.Left = client.Width - pbxCE.Width - 40;
      pbxCE.Top  =  8;
    }
    
    #region Properties
    public ImageList ImageTest
    {
      get
      {
        return imlTest;
      }
    }

    /// <summary>
    /// Der Gibt dem Aufrufer eine Referenz auf die RichText Box.
    /// Inhalt kann verändert werden
    /// </summary>
    public RichTextBox RtfBox
    {
      get
      {
        return rtfBox;
      }
    }
    #endregion
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
        components.Dispose();
      base.Dispose( disposing );
    }
    
  }
}
