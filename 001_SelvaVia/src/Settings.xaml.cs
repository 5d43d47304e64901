/*
 * Code-behind for a topmost settings window that slides up from the bottom-right of the work area.
 * The constructor opens the requested tab, places the window at the bottom edge of the work area,
 * binds it to a SetsData instance and animates it 200 pixels up. The save handler later forwards
 * that instance's selections to App.FBSV. The static IsOpen flag is set during construction.
 */
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MessageBox = MahApps.Metro.Controls.Dialogs.MessageDialog;

namespace SelvaVia
{
    /// <summary>
    /// settings.xaml 的交互逻辑
    /// </summary>
    public partial class Settings : MetroWindow
    {
        public static bool IsOpen = false;

        private double startTop;
        SetsData sd = new SetsData();
        public Settings(int index)
        {
            this.InitializeComponent();
            this.Topmost = true;
            mainTab.SelectedIndex = index;
            // Left sits 263 pixels in from the right edge of the work area; on a 1920-wide work
            // area that is 1920 - 260 - 3 = 1657.
            this.Left = (int)SystemParameters.WorkArea.Size.Width - 260 - 3;
            // startTop is 3 pixels above the bottom of the work area, and the slide target is
            // computed from it, e.g. 1040 - 3 = 1037 and then 1037 - 200 = 837.
            this.Top = this.startTop = (int)SystemParameters.WorkArea.Size.Height - 3;
            this.Name = "Settings";
            this.DataContext = sd;
            this.TopAnimate(this.startTop - 200);
            IsOpen = true;
        }
        /// <summary>
        /// The storyboard's first child must be a DoubleAnimation, and its To is overwritten before
        /// starting. After the 500 ms wait, Top is set to the target before the storyboard is
        /// stopped, so the window keeps its final position once the animation no longer holds the
        /// value.
        /// </summary>
        private async void TopAnimate(double n)
        {
            Storyboard topStory = (Storyboard)this.FindResource("TopAnimation");
            ((DoubleAnimation)topStory.Children[0]).To = n;
            topStory.Begin();
            await Task.Delay(500);
            this.Top = n;
            topStory.Stop();
        }
        private void win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var devwin = new DeveloperWindow();
            devwin.Show();
        }

        private void UpdateDB(object sender, RoutedEventArgs e)
        {
            if (!App.BeforeImportantOP("更新将要占用大量时间，请确认后继续.")) return;
            // fb.txt is looked up relative to the current working directory.
            if (!System.IO.File.Exists("fb.txt"))
            {
                System.Windows.MessageBox.Show("没有找到fb.txt");
                return;
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 设置“候选窗口”，包括候选项的数量，字体，大小等
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CandidateWindowSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes whatever the bound selections hold; a selection the user never made keeps its
            // default, 0 for the numbers and null for the font family.
            App.FBSV.SetCandidateWindow(sd.SelectItem_ItemCount, sd.SelectItem_FontSize, sd.SelectItem_FontFml);
        }
    }
}
