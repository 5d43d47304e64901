using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro;

namespace SelvaVia
{
    public partial class UserLoginRegWindow : UWPWindow
    {
        private int index;
        private const string trylater = "请 {0} 秒之后再试.";

        //登陆
        public int Index
        {
            get
            {
                return index;
            }

            // Setting Index also relabels the main button as login for 0 or register otherwise;
            // code that writes the index field directly skips this relabel.
            set
            {
                index = value;
                if (index == 0) this.UIButton.Content = "登陆";
                else this.UIButton.Content = "注册";
            }
        }
        //手机号
        public string MobilePhone { get; set; }

        //验证码
        public string Code { get; set; }

        public UserLoginRegWindow()
        {
            InitializeComponent();
            // Making the window its own data context lets any bindings in its markup resolve
            // against Index, MobilePhone and Code.
            this.DataContext = this;
            this.MobilePhoneText.Focus();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, and the empty catch
                // ignores that case.
                this.DragMove();
            }
            catch
            {
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public static bool IsNumber(string str_number)
        {
            // The pattern also matches an empty string, so callers check the length separately.
            return System.Text.RegularExpressions.Regex.IsMatch(str_number, @"^[0-9]*$");
        }

        private async void SendCodeButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.MobilePhone)) return;
            string mp = this.MobilePhone.Trim();
            // Only exactly 11 digits after trimming pass; for example " 12345678901 " is accepted,
            // while a 10-digit value or one containing a letter shows the format error.
            if (mp.Length != 11 || !IsNumber(mp))
            {
                MessageBox.Show("手机格式错误");
                return;
            }
            // The send call is not awaited, so the countdown below starts whatever the request's
            // outcome.
            if (this.index == 0)
                App.hs.SendLoginCode(mp);
            else App.hs.Sendregistercode(mp);

            // The original content is kept so it can be restored after the 30-second countdown,
            // which disables the button and shows the remaining seconds, updated once per second.
            object context = this.SendCodeButton.Content;
            this.SendCodeButton.IsEnabled = false;
            for (int i = 30; i > 0; i--)
            {
                this.SendCodeButton.Content = string.Format(UserLoginRegWindow.trylater, i);
                await System.Threading.Tasks.Task.Delay(1000);
            }
            this.SendCodeButton.Content = context;
            this.SendCodeButton.IsEnabled = true;
        }

        private async void UIButton_Click(object sender, RoutedEventArgs e)
        {
            // A negative index means neither login nor registration is attempted.
            if (this.index < 0) return;
            UIButton.Focus();
            string mp = (MobilePhone ?? string.Empty).Trim();
            string code = (Code ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(mp) || string.IsNullOrWhiteSpace(code))
            {
                System.Windows.MessageBox.Show("验证码或者手机号为空");
                return;
            }
            User user = null;
            this.processRing.IsActive = true;
            // Disabling the whole window blocks repeated clicks while the request runs, and the
            // 500 ms delay keeps the progress ring visible.
            this.IsEnabled = false;
            await System.Threading.Tasks.Task.Delay(500);
            if (this.index == 0)//登陆
                user = await App.hs.Login(mp, code);
            else //注册
                user = await App.hs.UserReg(mp, code);

            // A null user from either login or registration shows the same failure message.
            if (user == null)
                MessageBox.Show("登陆失败");
            this.processRing.IsActive = false;
            
            this.IsEnabled = true;
            // Only a returned user is stored as the current user and saved, after which the window
            // closes.
            if (user != null)
            {
                App.settings.CurrentUser = new UserInfo.UserInfo { userID = user.number, mobile = user.phone_number, name = user.DisplayName };
                App.settings.Save();
                this.Close();
            }
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Enter reuses the click handler with null arguments, which that handler never
                // reads.
                UIButton_Click(null, null);
            }
        }
    }
}
