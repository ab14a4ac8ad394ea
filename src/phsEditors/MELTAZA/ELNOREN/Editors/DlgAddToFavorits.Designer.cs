namespace MELTAZA.ELNOREN.Editors
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class DlgAddToFavorits
    {
        // Members
        private IContainer components;
        private Button btnCancel;
        private Button btnSave;
        private Label label1;
        private TextBox txtProgName;
        private ListView listViewProgs;
        private GroupBox groupProgList;
        private Button btnDelete;

        // Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnCancel = new Button();
            this.btnSave = new Button();
            this.label1 = new Label();
            this.txtProgName = new TextBox();
            this.listViewProgs = new ListView();
            this.groupProgList = new GroupBox();
            this.btnDelete = new Button();
            this.groupProgList.SuspendLayout();
            base.SuspendLayout();
            this.btnCancel.Location = new Point(266, 14);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(87, 25);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "[cancel]";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.btnSave.Location = new Point(373, 14);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(87, 25);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "[save]";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x23, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";

            //
            // txtProgName
            //
            this.txtProgName.Location = new Point(14, 40);
            this.txtProgName.Name = "txtProgName";
            this.txtProgName.Size = new System.Drawing.Size(154, 20);
            this.txtProgName.TabIndex = 2;

            this.listViewProgs.HideSelection = false;
            this.listViewProgs.Location = new Point(0x28, 0x29);
            this.listViewProgs.Name = "listViewProgs";
            this.listViewProgs.Size = new Size(0x9c, 0x80);
            this.listViewProgs.TabIndex = 5;
            this.listViewProgs.UseCompatibleStateImageBehavior = false;
            this.listViewProgs.View = View.Details;
            this.groupProgList.Controls.Add(this.btnDelete);
            this.groupProgList.Controls.Add(this.listViewProgs);
            this.groupProgList.Location = new Point(15, 76);
            this.groupProgList.Name = "groupProgList";
            this.groupProgList.Size = new Size(0x160, 0xc6);
            this.groupProgList.TabIndex = 4;
            this.groupProgList.TabStop = false;
            this.groupProgList.Text = "[group]";
            this.btnDelete.Location = new Point(0xe9, 0x29);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(87, 25);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "[delete]";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click_1);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x1d8, 0x11e);
            this.Controls.Add(this.groupProgList);
            this.Controls.Add(this.txtProgName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgAddToFavorits";
            this.Text = "[DlgAddToFavorits]";
            this.Paint += new PaintEventHandler(this.DlgAddToFavorits_Paint);
            this.Resize += new EventHandler(this.DlgAddToFavorits_Resize);
            this.Load += new EventHandler(this.DlgAddToFavorits_Load);
            this.groupProgList.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
