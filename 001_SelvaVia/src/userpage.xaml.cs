/*
 * Code-behind for the user page, bound to the shared App.thesaurusPresenter through tp. The
 * handlers open child windows owned by the settings window to add a thesaurus, log in or view user
 * info. They also log out when a user is already logged in, remove or view a user thesaurus taken
 * from the clicked button's DataContext, and replace the user image. The test handlers call sync
 * and download operations on App.hs directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelvaVia
{
    /// <summary>
    /// userpage.xaml 的交互逻辑
    /// </summary>
    public partial class UserPage : Page
    {
        public ThesaurusPresenter tp
        {
            get { return App.thesaurusPresenter; }
        }
        public UserPage()
        {
            this.InitializeComponent();
            this.DataContext = tp;
        }
        private int test = 0;
        private void AddPrivateCiku(object sender, RoutedEventArgs e)
        {
            // The button's Tag is converted to a 16-bit integer for the window; a non-numeric Tag
            // throws here.
            var win = new AddPrivateCikuWindow(Convert.ToInt16((sender as Button).Tag));
            App.SetOwnerWinToSettings(win);
            win.Show();
        }
        private void LoginButtonClick(
                object sender, RoutedEventArgs e)
        {
            // When a user is logged in, this button logs out after confirmation and clears
            // CurrentUser; the login window is shown only otherwise.
            if (App.settings.IsUserLogin)
            {
                if (!App.BeforeImportantOP("确认退出？")) return;
                App.hs.Logout();
                App.settings.CurrentUser = null;
                return;
            }
            var win = new UserLoginRegWindow();
            App.SetOwnerWinToSettings(win);
            win.Show();
        }
        /// <summary>
        /// 删除字库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (!App.BeforeImportantOP("确认这并非来自于您的误操作")) return;
            // The button's DataContext must be a ThesaurusCategory; otherwise item is null and is
            // passed on as null.
            var item = (sender as Button).DataContext as ThesaurusCategory;
            App.thesaurusPresenter.RemoveUserThesaurus(item);
        }
        /// <summary>
        /// 查看字库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).DataContext as ThesaurusCategory;
            // The detail window opens only when the presenter returns a list for this category.
            if (this.tp.GetUserThesaurusItemList(item) != null)
            {
                var win = new ThesaurusDetailWindow(item);
                win.Show();
            }
        }
        #region Test
        private void test1(object sender, RoutedEventArgs e)
        {
        }
        private void test2(object sender, RoutedEventArgs e)
        {
            // The counter alternates the calls: odd counts download and even counts update, so the
            // first click downloads.
            test++;
            if (test % 2 == 0)
                App.hs.UpdateTextReplaceDict();
            else
                App.hs.DownloadTextReplaceDict();
        }
        private async void test3(object sender, RoutedEventArgs e)
        {
        }
        private void test4(object sender, RoutedEventArgs e)
        {
            App.hs.DownloadUserDict();
        }
        private void test5(object sender, RoutedEventArgs e)
        {
            App.hs.GetAllDictBaseInfoAsync();
        }
        private void test6(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        private void ChangeUserImg(object sender, MouseButtonEventArgs e)
        {
            var tmp = GeneralHelper.PickFile("图片|*.jpg;*.png;*.gif;*.jpeg;*.bmp;");
            // A null result means no file was picked, and nothing changes.
            if (tmp == null) return;
            // The picked file is copied over userimage.png in SettingsPath, while UserImage stores
            // the originally picked path; copy errors are swallowed by Storage.
            Storage.CopyImage(tmp);
            App.settings.UserImage = tmp;
        }
        private void ViewUserInfo(object sender, RoutedEventArgs e)
        {
            var win = new UserInfo.UserInfoWindow(App.settings.CurrentUser,true);
            App.SetOwnerWinToSettings(win);
            win.Show();
        }
    }
}
