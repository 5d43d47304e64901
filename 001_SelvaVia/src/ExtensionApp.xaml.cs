/*
 * Page of tool buttons. Each handler passes its sender and event arguments unchanged to the
 * matching App.mw method, which opens the dictionary, the on-screen keyboard or the screen
 * capture.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelvaVia
{
    /// <summary>
    /// 扩展工具：与托盘菜单打开方式相同
    /// </summary>
    public partial class ExtensionApp : Page
    {
        public ExtensionApp()
        {
            InitializeComponent();
        }

        private void DictButton_Click(object sender, RoutedEventArgs e)
        {
            App.mw.show_dict(sender, e);
        }

        private void KeyBoardButton_Click(object sender, RoutedEventArgs e)
        {
            App.mw.show_kb(sender, e);
        }

        private void ScreenShotButton_Click(object sender, RoutedEventArgs e)
        {
            App.mw.show_cutscreen(sender, e);
        }
    }
}
