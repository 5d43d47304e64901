/*
 * Handles the login window, where clicking the login button or releasing Return shows a success
 * message that contains the entered user name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace SelvaVia
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : MetroWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private void LoginButtonClick(object sender, RoutedEventArgs e)
        {
            login();
        }

        private void login()
        {
            MessageBox.Show("登录成功" + " " + UIUserName.Text);
        }

        /// <summary>
        /// Preview key events tunnel from the window down, so releasing Return while any child
        /// control has focus also triggers login.
        /// </summary>
        private void MetroWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                login();
            }
        }
    }
}
