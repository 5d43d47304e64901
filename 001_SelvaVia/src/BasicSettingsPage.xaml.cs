/*
 * Binds the page's controls to the shared App.settings instance, so edits on the page change the
 * same settings object the rest of the program reads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SelvaVia
{
    /// <summary>
    /// BasicSettingsPage.xaml 的交互逻辑
    /// </summary>
    public partial class BasicSettingsPage : Page
    {
        public List<resource.AccentColorMenuData> AccentColors = new List<resource.AccentColorMenuData> { };
        public BasicSettingsPage()
        {
            InitializeComponent();
            this.DataContext = App.settings;
        }

    }
}
