/*
 * Sets the static Is_Update flag when any startup argument is exactly "silence"; App_Startup only
 * ever turns it true, never back to false.
 */
using System;
using System.Linq;
using System.Windows;

namespace SelvaVia_Installer
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        //如果静默安装
        public static Boolean Is_Update = false;
        private void App_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Contains("silence"))
            {
                Is_Update = true;
            }
        }
    }

}
