/*
 * Shows a fixed-size login dialog for tenant, user name, password and PMS address. OK, or Enter as
 * the accept button, copies the boxes into the public fields (trimming all but the password), sets
 * ok and closes. Cancel, or Escape, closes with ok false. The caller reads ok and the fields after
 * the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace AlraLio
{
    public partial class FrmLogin : Form
    {
        public bool ok = false;
        public string Tenant = "";
        public string user = "";
        public string password = "";
        public string EndPointUrl = "";
        public string conText = "";

        private Label lblTenant;
        private Label lblUser;
        private Label lblPassword;
        private Label lblEndPointUrl;
        private TextBox txtTenant;
        private TextBox txtUser;
        private TextBox txtPassword;
        private TextBox txtEndPointUrl;
        private Button btnOk;
        private Button btnCancel;

        public FrmLogin()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Tenant = txtTenant.Text.Trim();
            user = txtUser.Text.Trim();
            password = txtPassword.Text;
            EndPointUrl = txtEndPointUrl.Text.Trim();
            ok = true;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            ok = false;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblTenant = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblEndPointUrl = new System.Windows.Forms.Label();
            this.txtTenant = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtEndPointUrl = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTenant
            // 
            this.lblTenant.AutoSize = true;
            this.lblTenant.Location = new System.Drawing.Point(12, 15);
            this.lblTenant.Name = "lblTenant";
            this.lblTenant.Text = "Otel Kodu";
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(12, 41);
            this.lblUser.Name = "lblUser";
            this.lblUser.Text = "Kullanıcı Adı";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 67);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Şifre";
            // 
            // lblEndPointUrl
            // 
            this.lblEndPointUrl.AutoSize = true;
            this.lblEndPointUrl.Location = new System.Drawing.Point(12, 93);
            this.lblEndPointUrl.Name = "lblEndPointUrl";
            this.lblEndPointUrl.Text = "PMS Adresi";
            // 
            // txtTenant
            // 
            this.txtTenant.Location = new System.Drawing.Point(110, 12);
            this.txtTenant.Name = "txtTenant";
            this.txtTenant.Size = new System.Drawing.Size(250, 20);
            this.txtTenant.TabIndex = 0;
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(110, 38);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(250, 20);
            this.txtUser.TabIndex = 1;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(110, 64);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(250, 20);
            this.txtPassword.TabIndex = 2;
            // 
            // txtEndPointUrl
            // 
            this.txtEndPointUrl.Location = new System.Drawing.Point(110, 90);
            this.txtEndPointUrl.Name = "txtEndPointUrl";
            this.txtEndPointUrl.Size = new System.Drawing.Size(250, 20);
            this.txtEndPointUrl.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(204, 122);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "Giriş";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(285, 122);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "İptal";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmLogin
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(374, 157);
            this.Controls.Add(this.lblTenant);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblEndPointUrl);
            this.Controls.Add(this.txtTenant);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtEndPointUrl);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AlraLio Giriş";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
