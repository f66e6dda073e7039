/*
 * A read-only dialog that loads the licence file named by Manager.LicenseFile once, in its
 * constructor. InitializeComponent creates every control, so it must run before any field is
 * filled. The Close button is both accept and cancel button, so Enter or Escape closes the dialog.
 */
using System;
using System.Windows.Forms;
using Belrezo.Licensing.Helpers;
using Belrezo.Licensing.Objects;

namespace Belrezo.Licensing.UI
{
    /// <summary>
    /// Shows the licence stored in the licence file.
    /// </summary>
    public class LicenseManager : Form
    {
        private Label lblSerial;
        private Label lblType;
        private Label lblLastUpdated;
        private TextBox txtSerial;
        private TextBox txtType;
        private TextBox txtLastUpdated;
        private ListView lvComponents;
        private ColumnHeader colName;
        private ColumnHeader colValid;
        private ColumnHeader colMessage;
        private Button CloseDlg;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseManager"/> class and reads the licence file.
        /// </summary>
        public LicenseManager()
        {
            InitializeComponent();

            License license = LicenseHelper.ReadLicense(Manager.LicenseFile);
            txtSerial.Text = license.SerialNumber;
            // Type shows the enum member's name, and LastUpdated is formatted in the current
            // culture.
            txtType.Text = license.Type.ToString();
            txtLastUpdated.Text = license.LastUpdated.ToString();
            foreach (Component component in license.Components)
            {
                // Each component becomes one row of name, validity and message. A null IsValid
                // gives an empty cell through Convert.ToString, and false gives "False", as
                // ManagerTests expects.
                lvComponents.Items.Add(new ListViewItem(new string[] { component.Name, Convert.ToString(component.IsValid), component.Message }));
            }
        }

        private void InitializeComponent()
        {
            this.lblSerial = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblLastUpdated = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.txtType = new System.Windows.Forms.TextBox();
            this.txtLastUpdated = new System.Windows.Forms.TextBox();
            this.lvComponents = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colValid = new System.Windows.Forms.ColumnHeader();
            this.colMessage = new System.Windows.Forms.ColumnHeader();
            this.CloseDlg = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(10, 15);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(73, 13);
            this.lblSerial.TabIndex = 0;
            this.lblSerial.Text = "Serial number";
            // 
            // txtSerial
            // 
            this.txtSerial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSerial.Location = new System.Drawing.Point(100, 12);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.ReadOnly = true;
            this.txtSerial.Size = new System.Drawing.Size(310, 20);
            this.txtSerial.TabIndex = 1;
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(10, 41);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(31, 13);
            this.lblType.TabIndex = 2;
            this.lblType.Text = "Type";
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(100, 38);
            this.txtType.Name = "txtType";
            this.txtType.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(310, 20);
            this.txtType.TabIndex = 3;
            // 
            // lblLastUpdated
            // 
            this.lblLastUpdated.AutoSize = true;
            this.lblLastUpdated.Location = new System.Drawing.Point(10, 67);
            this.lblLastUpdated.Name = "lblLastUpdated";
            this.lblLastUpdated.Size = new System.Drawing.Size(69, 13);
            this.lblLastUpdated.TabIndex = 4;
            this.lblLastUpdated.Text = "Last updated";
            // 
            // txtLastUpdated
            // 
            this.txtLastUpdated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLastUpdated.Location = new System.Drawing.Point(100, 64);
            this.txtLastUpdated.Name = "txtLastUpdated";
            this.txtLastUpdated.ReadOnly = true;
            this.txtLastUpdated.Size = new System.Drawing.Size(310, 20);
            this.txtLastUpdated.TabIndex = 5;
            // 
            // lvComponents
            // 
            this.lvComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvComponents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colValid,
            this.colMessage});
            this.lvComponents.FullRowSelect = true;
            this.lvComponents.Location = new System.Drawing.Point(10, 94);
            this.lvComponents.Name = "lvComponents";
            this.lvComponents.Size = new System.Drawing.Size(400, 150);
            this.lvComponents.TabIndex = 6;
            this.lvComponents.UseCompatibleStateImageBehavior = false;
            this.lvComponents.View = System.Windows.Forms.View.Details;
            // 
            // colName
            // 
            this.colName.Text = "Component";
            this.colName.Width = 120;
            // 
            // colValid
            // 
            this.colValid.Text = "Valid";
            this.colValid.Width = 50;
            // 
            // colMessage
            // 
            this.colMessage.Text = "Message";
            this.colMessage.Width = 220;
            // 
            // CloseDlg
            // 
            this.CloseDlg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseDlg.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseDlg.Location = new System.Drawing.Point(335, 254);
            this.CloseDlg.Name = "CloseDlg";
            this.CloseDlg.Size = new System.Drawing.Size(75, 23);
            this.CloseDlg.TabIndex = 7;
            this.CloseDlg.Text = "Close";
            this.CloseDlg.UseVisualStyleBackColor = true;
            // 
            // LicenseManager
            // 
            this.AcceptButton = this.CloseDlg;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseDlg;
            this.ClientSize = new System.Drawing.Size(422, 287);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.txtType);
            this.Controls.Add(this.lblLastUpdated);
            this.Controls.Add(this.txtLastUpdated);
            this.Controls.Add(this.lvComponents);
            this.Controls.Add(this.CloseDlg);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseManager";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Consts.Manager.Title;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
