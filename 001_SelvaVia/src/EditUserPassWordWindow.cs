/*
 * Checks a new password typed twice and passes it to App.hs.UserEditPassWord, closing the window
 * only when that call returns true. The given user is used only to show its name.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelvaVia
{
    public partial class EditUserPassWordWindow : UWPWindow
    {
        public EditUserPassWordWindow(User u)
        {
            InitializeComponent();
            UserText.Text = u.UserName;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            string password = this.UserPassWord.Password;
            // Passwords shorter than six characters are rejected before the repeat is compared.
            if (password.Length < 6)
            {
                MessageBox.Show("密码过于简单");
                return;
            }
            string password2 = this.UserPassWordRepeated.Password;
            if (password != password2)
            {
                MessageBox.Show("两次密码不一致");
                return;
            }

            // On false the window stays open so the user can retry.
            if(App.hs.UserEditPassWord(password))
            {
                this.Close();
            }
        }
    }
}
