/*
 * Modal dialog that collects a serial number and optional proxy details. Manager.UpdateLicense
 * reuses one instance: it sets Serial before each ShowDialog and reads it back on OK, so the same
 * form may be shown several times. Proxy fields are loaded from application settings when UseProxy
 * is on and are written back when Activate is pressed. The port box reverts any non-integer entry
 * to the value it held when it gained focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Belrezo.Licensing.UI
{
    /// <summary>
    /// License activation form.
    /// </summary>
    public class LicenseForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Button ActivateButton;
        private Label lblLicense;
        private Button CancelDlg;
        private PictureBox pictureBox1;
        private Label lblTitle;
        private TextBox SerialNo;
        private PictureBox pictureBox2;
        private CheckBox chkProxy;
        private string lastPort;
        private TextBox txtServer;
        private TextBox txtPort;
        private Label lblServer;
        private Label lblPort;
        private Label lblPassword;
        private Label lblUsername;
        private TextBox txtPassword;
        private TextBox txtUsername;
        private GroupBox gpbProxy;


        /// <summary>
        /// Gets or sets the serial.
        /// </summary>
        /// <value>The serial.</value>
        public string Serial
        {
            get
            {
                return SerialNo.Text;
            }
            set
            {
                SerialNo.Text = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseForm"/> class.
        /// </summary>
        public LicenseForm()
        {
            InitializeComponent();

            // bool.Parse throws unless the stored setting reads as True or False. Setting Checked
            // here fires chkProxy_CheckedChanged, so the form opens already expanded when a proxy
            // is in use.
            chkProxy.Checked = bool.Parse(Properties.Settings.Default["UseProxy"].ToString());

            txtPort.Text = "80";
            if (chkProxy.Checked)
            {
                txtServer.Text = Properties.Settings.Default["ProxyServer"].ToString();
                txtPort.Text = Properties.Settings.Default["ProxyPort"].ToString();
                txtUsername.Text = Properties.Settings.Default["ProxyUsername"].ToString();
                txtPassword.Text = Properties.Settings.Default["ProxyPassword"].ToString();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void ActivateButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(SerialNo.Text))
            {
                MessageBox.Show("Please enter a serial number and click Activate");
                return;
            }

            // Disabled to block a second click while the dialog closes; LicenseForm_Shown enables
            // them again when the reused form is next shown.
            ActivateButton.Enabled = false;
            CancelDlg.Enabled = false;

            // Close on a modal dialog returns control here, so the proxy settings below are still
            // saved after the dialog result is set.
            this.DialogResult = DialogResult.OK;
            Close();

            // save proxy settings
            Properties.Settings.Default["UseProxy"] = chkProxy.Checked;
            Properties.Settings.Default["ProxyServer"] = txtServer.Text;
            // int.Parse depends on txtPort_TextChanged having kept the port text numeric.
            Properties.Settings.Default["ProxyPort"] = int.Parse(txtPort.Text);
            Properties.Settings.Default["ProxyUsername"] = txtUsername.Text;
            Properties.Settings.Default["ProxyPassword"] = txtPassword.Text;
            Properties.Settings.Default.Save();
        }

        private void chkProxy_CheckedChanged(object sender, EventArgs e)
        {
            gpbProxy.Visible = chkProxy.Checked;

            // Grows the window to reveal the proxy group box below the buttons, and shrinks it
            // back when unchecked.
            if (chkProxy.Checked)
                this.Height = 301;
            else
                this.Height = 206;

            this.Refresh();
        }

        private void txtPort_TextChanged(object sender, EventArgs e)
        {
            int port;
            // Example: the box gains focus holding 80, the user types up to 8080, then 8080x fails
            // to parse, so the text returns to 80 rather than 8080.
            if (!int.TryParse(txtPort.Text, out port))
            {
                MessageBox.Show("You have entered an invalid value for the proxy port.");
                txtPort.Text = lastPort;
            }
        }

        private void txtPort_Enter(object sender, EventArgs e)
        {
            lastPort = txtPort.Text;
        }

        private void LicenseForm_Shown(object sender, EventArgs e)
        {
            ActivateButton.Enabled = true;
            CancelDlg.Enabled = true;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseForm));
            this.ActivateButton = new System.Windows.Forms.Button();
            this.lblLicense = new System.Windows.Forms.Label();
            this.CancelDlg = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.SerialNo = new System.Windows.Forms.TextBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.chkProxy = new System.Windows.Forms.CheckBox();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblServer = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.gpbProxy = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.gpbProxy.SuspendLayout();
            this.SuspendLayout();
            // 
            // ActivateButton
            // 
            this.ActivateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ActivateButton.Location = new System.Drawing.Point(254, 137);
            this.ActivateButton.Name = "ActivateButton";
            this.ActivateButton.Size = new System.Drawing.Size(75, 23);
            this.ActivateButton.TabIndex = 1;
            this.ActivateButton.Text = "Activate";
            this.ActivateButton.UseVisualStyleBackColor = true;
            this.ActivateButton.Click += new System.EventHandler(this.ActivateButton_Click);
            // 
            // lblLicense
            // 
            this.lblLicense.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLicense.Location = new System.Drawing.Point(10, 73);
            this.lblLicense.Name = "lblLicense";
            this.lblLicense.Size = new System.Drawing.Size(400, 31);
            this.lblLicense.TabIndex = 1;
            this.lblLicense.Text = "Please copy and paste your entire license key into the box below and click on the" +
    " Activate button to install your licence";
            // 
            // CancelDlg
            // 
            this.CancelDlg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelDlg.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDlg.Location = new System.Drawing.Point(335, 137);
            this.CancelDlg.Name = "CancelDlg";
            this.CancelDlg.Size = new System.Drawing.Size(75, 23);
            this.CancelDlg.TabIndex = 2;
            this.CancelDlg.Text = "Cancel";
            this.CancelDlg.UseVisualStyleBackColor = true;
            this.CancelDlg.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(422, 65);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.SystemColors.Window;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(10, 19);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(231, 24);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "Let\'s activate your software";
            // 
            // SerialNo
            // 
            this.SerialNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SerialNo.Location = new System.Drawing.Point(10, 107);
            this.SerialNo.Name = "SerialNo";
            this.SerialNo.Size = new System.Drawing.Size(400, 20);
            this.SerialNo.TabIndex = 0;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.InitialImage = null;
            this.pictureBox2.Location = new System.Drawing.Point(362, 8);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(48, 48);
            this.pictureBox2.TabIndex = 6;
            this.pictureBox2.TabStop = false;
            // 
            // chkProxy
            // 
            this.chkProxy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkProxy.AutoSize = true;
            this.chkProxy.Location = new System.Drawing.Point(10, 143);
            this.chkProxy.Name = "chkProxy";
            this.chkProxy.Size = new System.Drawing.Size(231, 17);
            this.chkProxy.TabIndex = 7;
            this.chkProxy.Text = "I access the Internet through a proxy server";
            this.chkProxy.UseVisualStyleBackColor = true;
            this.chkProxy.CheckedChanged += new System.EventHandler(this.chkProxy_CheckedChanged);
            // 
            // txtServer
            // 
            this.txtServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServer.Location = new System.Drawing.Point(8, 32);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(305, 20);
            this.txtServer.TabIndex = 8;
            // 
            // txtPort
            // 
            this.txtPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPort.Location = new System.Drawing.Point(319, 32);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(75, 20);
            this.txtPort.TabIndex = 9;
            this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
            this.txtPort.Enter += new System.EventHandler(this.txtPort_Enter);
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(6, 16);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(38, 13);
            this.lblServer.TabIndex = 10;
            this.lblServer.Text = "Server";
            // 
            // lblPort
            // 
            this.lblPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(316, 16);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(26, 13);
            this.lblPort.TabIndex = 11;
            this.lblPort.Text = "Port";
            // 
            // lblPassword
            // 
            this.lblPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(202, 58);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(53, 13);
            this.lblPassword.TabIndex = 15;
            this.lblPassword.Text = "Password";
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(6, 58);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(55, 13);
            this.lblUsername.TabIndex = 14;
            this.lblUsername.Text = "Username";
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.Location = new System.Drawing.Point(205, 74);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(189, 20);
            this.txtPassword.TabIndex = 13;
            // 
            // txtUsername
            // 
            this.txtUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUsername.Location = new System.Drawing.Point(9, 74);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(190, 20);
            this.txtUsername.TabIndex = 12;
            // 
            // gpbProxy
            // 
            this.gpbProxy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gpbProxy.Controls.Add(this.txtServer);
            this.gpbProxy.Controls.Add(this.lblPassword);
            this.gpbProxy.Controls.Add(this.txtPort);
            this.gpbProxy.Controls.Add(this.lblUsername);
            this.gpbProxy.Controls.Add(this.lblServer);
            this.gpbProxy.Controls.Add(this.txtPassword);
            this.gpbProxy.Controls.Add(this.lblPort);
            this.gpbProxy.Controls.Add(this.txtUsername);
            this.gpbProxy.Location = new System.Drawing.Point(10, 133);
            this.gpbProxy.Name = "gpbProxy";
            this.gpbProxy.Size = new System.Drawing.Size(400, 101);
            this.gpbProxy.TabIndex = 16;
            this.gpbProxy.TabStop = false;
            this.gpbProxy.Text = "Proxy Details";
            this.gpbProxy.Visible = false;
            // 
            // LicenseForm
            // 
            this.AcceptButton = this.ActivateButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelDlg;
            this.ClientSize = new System.Drawing.Size(422, 167);
            this.Controls.Add(this.chkProxy);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.SerialNo);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblLicense);
            this.Controls.Add(this.CancelDlg);
            this.Controls.Add(this.ActivateButton);
            this.Controls.Add(this.gpbProxy);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Enter Your Serial Number";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.LicenseForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.gpbProxy.ResumeLayout(false);
            this.gpbProxy.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
