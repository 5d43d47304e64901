/*
 * Candidate list window that shows the items of App.cwd, sends clicked or double-clicked items to
 * App.cwd.SelectItem, and moves the page with arrow buttons through ChangeRange. ShowWin converts
 * incoming coordinates by DisplaySettings.Scaling and clamps them to the work area before showing.
 * Show, hide and selection changes are posted to the dispatcher so they run on the UI thread in
 * the order they were queued. A context menu writes the input and translation modes to
 * App.settings and then redraws its check marks from those settings. After loading, the window
 * gets the no-activate extended style.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace SelvaVia
{
    /// <summary>
    /// CandidateListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CandidateListWindow : Window
    {
        /// <summary>
        /// These are two overloads on the same entry point; Window_Loaded uses the one taking an
        /// IntPtr value.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int index, IntPtr dw);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// The handle exists only once the window has a native source, which is why this runs on
        /// Loaded and not in the constructor. -20 is the GWL_EXSTYLE index, and the OR keeps every
        /// bit that is already set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           // get the window handle
            var windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // The no-activate bit is added to the extended style the window already has.

            // calculate extended window style bits
            int extendedWindowStyleBits = GetWindowLong(windowHandle, -20) | 0x08000000;

            // set new style
            SetWindowLong(windowHandle, -20, (IntPtr)extendedWindowStyleBits);
        }
        /// <summary>
        /// SizeToContent ends as Width, so the width follows the content while the height does not.
        /// The menu checks start out matching the current settings, and MaxWidth caps the window
        /// just under the primary screen width.
        /// </summary>
        public CandidateListWindow()
        {
            InitializeComponent();
            DataContext = App.cwd;
            Name = "CandidateListWindow";
            SizeToContent = SizeToContent.Manual;
            SizeToContent = SizeToContent.Width;
            reset_input_menu_status();
            reset_trans_menu_status();
            MaxWidth = max_width;
        }

        /// <summary>
        /// On WM_MOVING, lParam is read as a rectangle. Only its first two ints, left and top, are
        /// used to move the window, and these line up with the first two fields of
        /// System.Drawing.Rectangle. The method returns zero and leaves handled false, so default
        /// processing still takes place.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 534) // WM_MOVING
            {
                var moveInfo = (System.Drawing.Rectangle)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(System.Drawing.Rectangle));
                Left = moveInfo.Left;
                Top = moveInfo.Top;
            }
            return IntPtr.Zero;
        }

        private void CandidatelistItem_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button whose DataContext is a CandidateItem.
            CandidateItem c = (sender as Button).DataContext as CandidateItem;
            App.cwd.SelectItem(c);
        }

        #region 移动本窗口
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only sets this settings flag; nothing else happens here.
            App.settings.IsUserWannaShowMainWindow = true;
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not pressed, and the empty catch
                // swallows any such exception.
                DragMove();
            }
            catch { }
        }
        #endregion


        double max_top
        {
            get
            {
                // This is the lowest allowed Top: the work-area height minus 45 units.
                return System.Windows.SystemParameters.WorkArea.Height - 45;
            }
        }
        double max_width
        {
            get
            {
                return System.Windows.SystemParameters.PrimaryScreenWidth - 1;
            }
        }
        /// <summary>
        /// The coordinates come in device pixels and are divided by the scaling. For example, top
        /// 900 at scaling 1.5 becomes 600, and is then capped at max_top. The left clamp runs after
        /// the right-edge clamp, so a window wider than work_width ends up at 0. ActualWidth is the
        /// width from the last layout.
        /// </summary>
        public void ShowWin(double top, double left)
        {
            top = top / DisplaySettings.Scaling;
            left = left / DisplaySettings.Scaling;
            //观察最下面的坐标是否合适
            if (top > max_top) top = max_top;
            //观察最右边的坐标是否合适
            if (left + (ActualWidth) > work_width) left = work_width - (ActualWidth);
            //观察最左边的坐标是否合适
            if (left <= 0) left = 0;
            // These three posts run in queue order, so Left and Top are set before Show.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Left = left;
            }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Top = top;
            }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Show();
            }));
        }
        /// <summary>
        /// Adds up the working-area widths of all screens, as if they stood side by side, and
        /// converts the total by the scaling. For example, two 1920-pixel screens at 1.25 give
        /// 3072.
        /// </summary>
        double work_width
        {
            get
            {
                var width = 0d;
                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    width += screen.WorkingArea.Width;
                }
                return width / DisplaySettings.Scaling;
            }

        }
        /// <summary>
        /// Closing UIMenu as well keeps the context menu from staying open after the window hides.
        /// </summary>
        public void HideWin()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Hide();
            }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UIMenu.IsOpen = false;
            }));
        }

        #region 点击监听
        private void CandidateListBox_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
        }

        private void CandidateListBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
        }

        private void CandidateListBox_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
        }

        private void CandidateListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // If nothing is selected this is null, and it is passed on as it is.
            CandidateItem c = (CandidateListBox.SelectedItem as CandidateItem);
            App.cwd.SelectItem(c);
        }
        #endregion
        /// <summary>
        /// The selection is posted so it can be called from any thread.
        /// </summary>
        public void SelectZero(CandidateItem i)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CandidateListBox.SelectedItem = i;
            }));
        }

        private void CandidateItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // When explanations are turned off, the popup is left as it is.
            if (!App.settings.IsShowDictExplanation)
            {
                return;
            }
            // Closes the popup first so an earlier item's text never shows for this one.
            ExPop.IsOpen = false;
            CandidateItem ci = (sender as Grid).DataContext as CandidateItem;
            var Explanation = App.thesaurusPresenter.GetExplanation(ci);
            // The text "undefined." means there is no explanation, so the popup stays closed.
            if (Explanation == "undefined.")
            {
                return;
            }
            ExTextBox.Text = Explanation;
            ExPop.IsOpen = true;
        }

        private void CandidateItem_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CandidateItem c = (sender as Grid).DataContext as CandidateItem;

            // Selects the item first so the highlight matches the item sent to SelectItem.
            CandidateListBox.SelectedItem = c;
            App.cwd.SelectItem(c);
        }

        /// <summary>
        /// After a resize, pushes the window left so its right edge stays within the combined work
        /// width.
        /// </summary>
        private void win_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Left + (ActualWidth) > work_width) Left = work_width - (ActualWidth);
        }

        private void Candidateitem_MouseLeave(object sender, MouseEventArgs e)
        {
            ExPop.IsOpen = false;
        }

        public AppSettings settings
        {
            get
            {
                return App.settings;
            }
        }

        #region 右键菜单
        /// <summary>
        /// The menu item's Tag holds the numeric mode. The checks are redrawn from IsInputRoman,
        /// not from the tag.
        /// </summary>
        private void change_input_mode(object sender, RoutedEventArgs e)
        {
            var tag = (sender as MenuItem).Tag;
            App.settings.InputType = Convert.ToInt32(tag);
            reset_input_menu_status();
        }

        private void change_trans_mode(object sender, RoutedEventArgs e)
        {
            var tag = (sender as MenuItem).Tag;
            App.settings.TransType = Convert.ToInt32(tag);
            reset_trans_menu_status();
        }

        private void reset_input_menu_status()
        {
            menuItem11.IsChecked = menuItem12.IsChecked = false;
            if (settings.IsInputRoman)
            {
                menuItem11.IsChecked = true;
            }
            else
            {
                menuItem12.IsChecked = true;
            }
        }
        /// <summary>
        /// TransType values 0 to 3 map to the four items; any other value leaves every item
        /// unchecked.
        /// </summary>
        private void reset_trans_menu_status()
        {
            menuItem21.IsChecked = menuItem22.IsChecked = menuItem23.IsChecked = menuItem24.IsChecked = false;
            switch (settings.TransType)
            {
                case 0:
                    menuItem21.IsChecked = true;
                    break;
                case 1:
                    menuItem22.IsChecked = true;
                    break;
                case 2:
                    menuItem23.IsChecked = true;
                    break;
                case 3:
                    menuItem24.IsChecked = true;
                    break;
            }
        }
        private void show_dict(object sender, RoutedEventArgs e)
        {
            // Invoke waits until the call has run on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                App.ShowDictWindow();
            }));
        }
        private void show_keyboard(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A new keyboard window is created only when App.ShowWindow returns false for this
                // name.
                if (!App.ShowWindow("ScreenKeyBoardWindow"))
                {
                    var win = new ScreenKeyBoardWindow();
                    win.Show();
                }
            }));
        }
        private void show_cutscreen(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                App.screenCaputre.StartCaputre(10, App.lastSize);
            }));
        }
        private void ShowSettings(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (!App.ShowWindow("SettingsWindow"))
                {
                    var win = new SettingsWindow();
                    win.Show();
                }
            }));
        }
        #endregion

        private void InputModeToggleButton_Click(object sender, RoutedEventArgs e)
        {
            settings.SwitchInputType();
        }

        private void win_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides both page arrows when the pointer leaves the window.
            right_changeindex.Visibility = left_changeindex.Visibility = Visibility.Collapsed;
        }

        private void to_next_index_button_click(object sender, RoutedEventArgs e)
        {
            // Next uses 40 and previous uses 38, as ChangeRange reads them.
            App.cwd.ChangeRange(40);
        }

        private void to_pre_index_button_click(object sender, RoutedEventArgs e)
        {
            App.cwd.ChangeRange(38);

        }

        /// <summary>
        /// Shows both page arrows, then hides the one pointing past the first or the last range.
        /// </summary>
        private void win_MouseEnter(object sender, MouseEventArgs e)
        {
            right_changeindex.Visibility = left_changeindex.Visibility = Visibility.Visible;
            if (App.cwd.IsInFirstRange)
            {
                left_changeindex.Visibility = Visibility.Collapsed;
            }
            if (App.cwd.IsInLastRange)
            {
                right_changeindex.Visibility = Visibility.Collapsed;
            }
        }
    }
}
