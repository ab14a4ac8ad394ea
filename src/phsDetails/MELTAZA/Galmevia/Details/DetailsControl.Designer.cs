namespace MELTAZA.Galmevia.Details
{
  partial class DetailsControl
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.RichTextBox rtfBox;
    private System.Windows.Forms.ImageList imlTest;
    private System.Windows.Forms.PictureBox pbxCE;

    #region Component Designer generated code
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailsControl));
      this.rtfBox = new System.Windows.Forms.RichTextBox();
      this.imlTest = new System.Windows.Forms.ImageList(this.components);
      this.pbxCE = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.pbxCE)).BeginInit();
      this.SuspendLayout();
      // 
      // rtfBox
      // 
      this.rtfBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.rtfBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.rtfBox.Location = new System.Drawing.Point(0, 0);
      this.rtfBox.Name = "rtfBox";
      this.rtfBox.Size = new System.Drawing.Size(460, 145);
      this.rtfBox.TabIndex = 0;
      this.rtfBox.Text = "";
      // 
      // imlTest
      // 
      this.imlTest.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlTest.ImageStream")));
      this.imlTest.TransparentColor = System.Drawing.Color.Transparent;
      this.imlTest.Images.SetKeyName(0, "EvvoDorifant.bmp");
      this.imlTest.Images.SetKeyName(1, "EvvoDorifant-whbkgr.bmp");
      // 
      // pbxCE
      // 
      this.pbxCE.Image = MELTAZA.ELNOREN.Tools.Properties.Resources.CE_Symbol;
      this.pbxCE.Location = new System.Drawing.Point(393, 16);
      this.pbxCE.Name = "pbxCE";
      this.pbxCE.Size = new System.Drawing.Size(49, 36);
      this.pbxCE.TabIndex = 1;
      this.pbxCE.TabStop = false;
      // 
      // DetailsControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.pbxCE);
      this.Controls.Add(this.rtfBox);
      this.Name = "DetailsControl";
      this.Size = new System.Drawing.Size(460, 145);
      ((System.ComponentModel.ISupportInitialize)(this.pbxCE)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
