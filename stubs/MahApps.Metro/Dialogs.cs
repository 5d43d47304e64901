// Stand-in for MahApps.Metro (own code written from this project's callers): MessageDialog and the progress dialog.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public class MessageDialog
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }
    }

    public class MetroDialogSettings
    {
        public bool AnimateShow { get; set; }
        public bool AnimateHide { get; set; }
    }

    public class ProgressDialogController
    {
        readonly Window window;
        readonly TextBlock messageText;
        readonly ProgressBar progressBar;

        internal ProgressDialogController(Window window, TextBlock messageText, ProgressBar progressBar)
        {
            this.window = window;
            this.messageText = messageText;
            this.progressBar = progressBar;
        }

        public double Minimum
        {
            get { return progressBar.Minimum; }
            set { progressBar.Minimum = value; }
        }

        public double Maximum
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        public void SetMessage(string message)
        {
            messageText.Text = message;
        }

        public void SetProgress(double value)
        {
            progressBar.Value = value;
        }

        public Task CloseAsync()
        {
            window.Close();
            return Task.FromResult(0);
        }
    }

    public static class DialogManager
    {
        /// <summary>
        /// 在 window 上方显示一个带消息和进度条的小窗口（不可取消，无动画）。
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var messageText = new TextBlock { Text = message, Margin = new Thickness(0, 0, 0, 10) };
            var progressBar = new ProgressBar { Width = 300, Height = 16 };
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(messageText);
            panel.Children.Add(progressBar);
            // isCancelable and settings are ignored. MahApps.Metro draws the dialog as an overlay
            // inside the MetroWindow, with a Cancel button when asked and a show animation. This
            // stub instead opens a separate owned tool window and returns an already finished
            // task.
            var dialog = new Window
            {
                Title = title,
                Content = panel,
                Owner = window,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            dialog.Show();
            return Task.FromResult(new ProgressDialogController(dialog, messageText, progressBar));
        }
    }
}
