/*
 * Drives the login form only through its named controls and checks what each password leads to. A
 * wrong password keeps the form shown, raises one message box and opens no main window. The right
 * one hides the login form and shows the main window, with its title and tree in the language
 * picked by index.
 */
using System.Windows.Forms;
using Xunit;

namespace RWK151Tool.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// The username is fixed, and PerformClick runs the form's own click handler, so only the
        /// language index and password decide the outcome.
        /// </summary>
        private FrmLogin logIn(int languageIndex, string password)
        {
            FrmLogin login = new FrmLogin();
            login.Show();
            Control<ComboBox>(login, "cbLanguage").SelectedIndex = languageIndex;
            Control<TextBox>(login, "txtUsername").Text = "admin";
            Control<TextBox>(login, "txtPassword").Text = password;
            Control<Button>(login, "btnLogin").PerformClick();
            return login;
        }

        [Fact]
        public void WrongPasswordIsRefusedWithItsMessage()
        {
            FrmLogin login = logIn(1, "wrong");
            // Comparing with a one-item array also proves that no other message box appeared.
            Assert.Equal(new[] { "Password Error!" }, Messages);
            Assert.True(login.Visible);
            Assert.False(ApplicationData.isFormVisible(ApplicationData.FRM_MAIN));
            login.Dispose();
        }

        [Fact]
        public void RightPasswordOpensTheMainWindowInTheChosenLanguage()
        {
            FrmLogin login = logIn(0, "admin");
            Assert.Empty(Messages);
            Assert.False(login.Visible);
            Form main = ApplicationData.getForm(ApplicationData.FRM_MAIN);
            Assert.True(main.Visible);
            // Index 0 is expected to give these Chinese texts, checked on the title, a root node
            // and two child nodes.
            Assert.Equal("配网自动化终端维护工具", main.Text);
            TreeView tree = Control<TreeView>(main, "tvMain");
            Assert.Equal("通道", tree.Nodes[0].Text);
            Assert.Equal("通讯配置", tree.Nodes[0].Nodes[0].Text);
            Assert.Equal("报文监视", tree.Nodes[2].Nodes[1].Text);
            login.Dispose();
        }
    }
}
