/*
 * Feedback form: sending waits for App.hs.FeedBack with the title, content and contact text, then
 * closes the window.
 */
using System.Windows;

namespace SelvaVia
{
    public partial class FeedBackWindow : UWPWindow
    {
        public FeedBackWindow()
        {
            InitializeComponent();
            Name = "FeedBackWindow";
        }

        private async void SendButton_Click(object sender, RoutedEventArgs e)
        {
            await App.hs.FeedBack(TitleText.Text, ContentText.Text, ContactText.Text);
            Close();
        }
    }
}
