using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SelvaVia
{
    /// <summary>
    /// 屏幕键盘：按键文字经输入法客户端输入到当前程序
    /// </summary>
    public partial class ScreenKeyBoardWindow : Window
    {
        public ScreenKeyBoardWindow()
        {
            InitializeComponent();
            Name = "ScreenKeyBoardWindow";
        }

        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            // WS_EX_NOACTIVATE, as OtherInputWindow: a click keeps the focus in the application being typed into.
            var hWnd = new WindowInteropHelper(this).Handle;
            OtherInputWindow.SetWindowLong(hWnd, -20, (IntPtr)(CandidateListWindow.GetWindowLong(hWnd, -20) | 0x08000000));
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            App.FBSV.SendScreenKB((sender as Button).Content.ToString());
        }
    }
}
