/*
 * An about page bound to App.settings. Its buttons open the user agreement with the system's
 * default handler, open the feedback and developer windows, and start an update check.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace SelvaVia
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Page
    {
        public About()
        {
            InitializeComponent();
            DataContext = App.settings;
        }


        private void UserServiceAgreement(object sender, RoutedEventArgs e)
        {
            // The empty catch ignores any failure to launch a handler, so the click then does
            // nothing visible.
            try
            {
                Process.Start("http://manager.example/agreement/PCAgreement.html");
            }
            catch
            {
            }
        }

        private void FeedBackButton_Click(object sender, RoutedEventArgs e)
        {
            FeedBackWindow f = new FeedBackWindow();
            // The feedback window gets an owner through the App helper, while the developer window
            // below is shown without one.
            App.SetOwnerWinToSettings(f);
            f.Show();
        }

        private void DevButton_Click(object sender, RoutedEventArgs e)
        {
            DeveloperWindow d = new DeveloperWindow();
            d.Show();
        }

        private async void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            bool isUpdated = await App.auto_update(); // auto update
            // A message appears only when auto_update reports false; a true result shows nothing
            // here.
            if (!isUpdated)
            {
                MessageBox.Show("无可用更新");
            }
        }
    }
}
