/*
 * Shows the given UserInfo. In edit mode, Save writes the text fields back into that same object,
 * calls App.hs.UpdateUserInfo, saves App.settings and raises UserDisplayName so bound views
 * refresh. The ID is only displayed and never copied back.
 */
using System.Windows;

namespace SelvaVia.UserInfo
{
    /// <summary>
    /// 显示登录用户的资料；isEdit 为 true 时可修改并保存
    /// </summary>
    public partial class UserInfoWindow : UWPWindow
    {
        UserInfo user;

        public UserInfoWindow(UserInfo u, bool isEdit)
        {
            InitializeComponent();
            Name = "UserInfoWindow";
            user = u;
            // Not signed in: empty fields and nothing to save.
            SaveButton.Visibility = isEdit && u != null ? Visibility.Visible : Visibility.Collapsed;
            UserNameText.IsReadOnly = NameText.IsReadOnly = MobileText.IsReadOnly = EmailText.IsReadOnly = !isEdit;
            if (u == null) return;
            UserIDText.Text = u.userID;
            UserNameText.Text = u.userName;
            NameText.Text = u.name;
            MobileText.Text = u.mobile;
            EmailText.Text = u.email;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // user is the caller's object, so the changes apply to it at once, even before the
            // settings are saved.
            user.userName = UserNameText.Text;
            user.name = NameText.Text;
            user.mobile = MobileText.Text;
            user.email = EmailText.Text;
            App.hs.UpdateUserInfo();
            App.settings.Save();
            App.settings.Notify("UserDisplayName");
            Close();
        }
    }
}
