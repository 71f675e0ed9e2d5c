using System;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// Start window: the language, shown each in its own language, then user and password.
    /// </summary>
    public class FrmLogin : System.Windows.Forms.Form
    {
        //固定账户
        private const string USER_NAME = "admin";
        private const string PASSWORD = "admin";

        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.Button btnCancel;

        public FrmLogin()
        {
            this.InitializeComponent();
        }

        private void FrmLogin_Load(object sender, EventArgs e)
        {
            this.cbLanguage.Items.Add(LanguageStore.getName(LanguageStore.ID_CHINESE, LanguageStore.CHINESE_LANG));
            this.cbLanguage.Items.Add(LanguageStore.getName(LanguageStore.ID_ENGLISH, LanguageStore.ENGLISH_LANG));
            this.cbLanguage.Items.Add(LanguageStore.getName(LanguageStore.ID_RUSSIAN, LanguageStore.RUSSIAN_LANG));
            this.cbLanguage.SelectedIndex = 0;
        }

        private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            //语言序号与CHINESE_LANG、ENGLISH_LANG、RUSSIAN_LANG依次对应
            LanguageStore.NowLanguage = this.cbLanguage.SelectedIndex + LanguageStore.CHINESE_LANG;

            this.Text = LanguageStore.getName(LanguageStore.ID_SYSTEM_NAME);
            this.lblLanguage.Text = LanguageStore.getLblName(LanguageStore.ID_LANGUAGE);
            this.lblUsername.Text = LanguageStore.getLblName(LanguageStore.ID_USERNAME);
            this.lblPassword.Text = LanguageStore.getLblName(LanguageStore.ID_PASSWORD);
            this.btnLogin.Text = LanguageStore.getName(LanguageStore.ID_LOGIN);
            this.btnCancel.Text = LanguageStore.getName(LanguageStore.ID_CANCEL);
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (this.txtUsername.Text == USER_NAME && this.txtPassword.Text == PASSWORD)
            {
                ApplicationData.getForm(ApplicationData.FRM_MAIN).Show();
                this.Hide();
            }
            else
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_PASSWORD_ERR), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblLanguage = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.lblLanguage.Location = new System.Drawing.Point(20, 23);
            this.lblLanguage.Size = new System.Drawing.Size(100, 20);
            this.lblUsername.Location = new System.Drawing.Point(20, 58);
            this.lblUsername.Size = new System.Drawing.Size(100, 20);
            this.lblPassword.Location = new System.Drawing.Point(20, 93);
            this.lblPassword.Size = new System.Drawing.Size(100, 20);
            // 
            // cbLanguage
            // 
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.Location = new System.Drawing.Point(125, 20);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(160, 20);
            this.cbLanguage.SelectedIndexChanged += new System.EventHandler(this.cbLanguage_SelectedIndexChanged);
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(125, 55);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(160, 20);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(125, 90);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(160, 20);
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(50, 130);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(90, 25);
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(170, 130);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 25);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmLogin
            // 
            this.ClientSize = new System.Drawing.Size(310, 175);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblLanguage, this.lblUsername, this.lblPassword, this.cbLanguage,
            this.txtUsername, this.txtPassword, this.btnLogin, this.btnCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FrmLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.FrmLogin_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
