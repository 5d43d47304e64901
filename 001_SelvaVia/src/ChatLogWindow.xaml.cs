/*
 * Shows the shared App.SC_Log in a window placed at the top of the screen, 300 units left of the
 * work area's right edge. Its button clears that log.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelvaVia
{
    /// <summary>
    /// ChatLogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChatLogWindow : Window
    {
        SC_Chat chatLog { get; set; }
        public ChatLogWindow()
        {
            InitializeComponent();
            chatLog = App.SC_Log;
            DataContext = chatLog;

            Top = 0;
            Left = SystemParameters.WorkArea.Size.Width-300;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            App.SC_Log.Clear();
        }
    }
}
