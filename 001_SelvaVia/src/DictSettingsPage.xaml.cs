/*
 * Settings page for thesaurus categories, bound to App.thesaurusPresenter. Refresh reloads the
 * categories. Each category's button either unmarks a local category and saves the list, or starts
 * a download, and it works only for a logged-in user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelvaVia
{
    /// <summary>
    /// Interaction logic for DictSettingsPage.xaml
    /// </summary>
    public partial class DictSettingsPage : Page
    {
        public ThesaurusPresenter tp
        {
            get
            {
                return App.thesaurusPresenter;
            }
        }
        public DictSettingsPage()
        {
            InitializeComponent();
            DataContext = tp;
        }

        private async void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            await tp.GetAllCategories();
        }

        private void Download(object sender, RoutedEventArgs e)
        {
            if (!App.settings.IsUserLogin)
            {
                MessageBox.Show("请登录后再试");
                return;
            }
            ThesaurusCategory tc = (sender as Button).DataContext as ThesaurusCategory;
            // For a category that is already local, the button only clears IsLocal and stores the
            // whole Categories list.
            if (tc.IsLocal)
            {
                tc.IsLocal = false;
                Storage.Store(Storage.FileNameThesaurusCategories, tp.Categories);
            }
            else
            {
                tp.DownLoadThesaurus(tc);
            }
        }

        private void StackPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer viewer = (ScrollViewer)sender;
            // Positive Delta means wheel-up, so subtracting it scrolls up. Setting Handled stops
            // the ScrollViewer's own wheel scrolling, so each notch moves the view only once.
            viewer.ScrollToVerticalOffset(viewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
