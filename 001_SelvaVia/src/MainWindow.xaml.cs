/*
 * The main input-tool window: a short, always-on-top strip placed against the bottom-right of the
 * work area, with popups for settings, special characters, translation type and updates, and a
 * tray icon. The constructor runs initUI (theme, size, position, storyboards, screen-capture
 * events), then initData (candidate window, binding to App.settings, registration as App.mw), then
 * the tray setup. Most buttons open other windows through App.ShowWindow and create a new window
 * only when it returns false. A screenshot goes from StartCaputre to OnScreenCaputred, which
 * builds a preview window whose save and copy buttons share screen_shot_bmp and screen_shot_win.
 * An update goes from ShowUpdatePop, which stores the download URL in App.update_url, to
 * update_button_click, which downloads the file to the temp folder, starts it and shuts the
 * application down.
 */
using System;
using System.Linq;
   
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;

using MahApps.Metro.Controls;

using RisCaptureLib;
using System.Diagnostics;
using Microsoft.Win32;

using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Threading;
using System.Windows.Interop;

namespace SelvaVia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tray icon built in InitialTray; whether it is visible comes from
        /// App.settings.IsShowICON.
        /// </summary>
        public System.Windows.Forms.NotifyIcon notifyIcon;

        /// <summary>
        /// Target widths for the width storyboard: expand picks 400 when expanding and 300
        /// otherwise.
        /// </summary>
        private const double width_expand = 400;
        private const double width_n_expand = 300;

        /// <summary>
        /// Used in win_Loaded to write back the window's extended style with one extra flag set.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, int index, IntPtr dw);

        private double maxWorkHeight { get; set; }

        private FBIMEServer fb { get; set; }

        Storyboard left_sb { get; set; }
        Storyboard width_sb { get; set; }
        /// <summary>
        /// Forwards to the shared App.settings, so this window, the DataContext and the popups all
        /// read and change the same settings object.
        /// </summary>
        AppSettings settings { get { return App.settings; } }

        /// <summary>
        /// Fixed strip height, and the gap kept between the window and the work-area edges by
        /// MaxWinTop and MaxWinLeft.
        /// </summary>
        readonly int win_height = 40;
        readonly int win_border = 1;

        /// <summary>
        /// SendKeys gives these characters special meaning; SpecialContentButton_Click wraps each
        /// one in braces so it is typed literally.
        /// </summary>
        string sendkeys_escape_chars = "%^&()~+{}";

        readonly int AutoTestSecond = 4;

        static readonly string update_path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Updater.exe");
        /// <summary>
        /// Download target for update_app and the program started by update_button_click; it is in
        /// the user's temp folder, so a second download writes to the same path.
        /// </summary>
        static readonly string update_exe_path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UpdaterFile.exe");

        public MainWindow()
        {
            // Order matters: initUI subscribes to App.screenCaputre and reads App.settings,
            // initData sets the DataContext and App.mw, and InitialTray needs the NotifyIconMenu
            // resource from the loaded XAML.
            InitializeComponent();
            initUI();
            initData();
            InitialTray();
            
            // A non-blank message from Server.Update_Msg is shown once, in a blocking dialog, at
            // startup.
            if (!String.IsNullOrWhiteSpace(Server.Update_Msg)) {
                System.Windows.MessageBox.Show(Server.Update_Msg);
            }
        }




        //托盘以及右键菜单初始化
        private ContextMenu NotifyIconMenu { get; set; }
        /// <summary>
        /// Sets up the tray icon and the WPF context menu it opens; if logo.ico is missing or
        /// unreadable the exception is swallowed and the icon has no image.
        /// </summary>
        private void InitialTray()
        {
            NotifyIconMenu = (ContextMenu)this.FindResource("NotifyIconMenu");
            NotifyIconMenu.LostFocus += NotifyIconMenu_LostFocus;

            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Text = "SelvaVia";
            try
            {
                notifyIcon.Icon = new System.Drawing.Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.ico"));
            }
            catch { }
            // Visibility follows the saved setting; HideICON and MenuICON_Click only change
            // IsShowICON.
            notifyIcon.Visible = App.settings.IsShowICON;
            notifyIcon.MouseClick += notifyIcon_MouseClick;

            System.Windows.Forms.MenuItem _cs = new System.Windows.Forms.MenuItem("截取屏幕");
            System.Windows.Forms.MenuItem _hfcd = new System.Windows.Forms.MenuItem("华梵词典");
            System.Windows.Forms.MenuItem _pmjp = new System.Windows.Forms.MenuItem("屏幕键盘");
            System.Windows.Forms.MenuItem _zx = new System.Windows.Forms.MenuItem("在线转写");
            System.Windows.Forms.MenuItem _gywm = new System.Windows.Forms.MenuItem("关于我们");
            System.Windows.Forms.MenuItem _ycpp = new System.Windows.Forms.MenuItem("隐藏托盘");

            _cs.Click += show_cutscreen;
            _hfcd.Click += show_dict;
            _pmjp.Click += show_kb;
            _zx.Click += show_help;
            _gywm.Click += show_about;
            _ycpp.Click += MenuICON_Click;
        }
        //右键菜单方法
        private void NotifyIconMenu_LostFocus(object sender, RoutedEventArgs e)
        {
            NotifyIconMenu.IsOpen = false;
        }
        //应用失去焦点
        public void HandleAppLoseFocusEvent()
        {
            Setting_Pop.IsOpen = false;
            NotifyIconMenu.IsOpen = false;
        }
        private void ShowOnlineApp(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.obvodor.org.cn/index.php?m=Page&a=index&id=5");
            }
            catch { }
        }
        private void ShowAbout(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.obvodor.org.cn/");
            }
            catch { }
        }
        private void HideICON(object sender, RoutedEventArgs e)
        {
            App.settings.IsShowICON = false;
        }
        private void MenuICON_Click(object sender, EventArgs e)
        {
            App.settings.IsShowICON = false;
        }

        internal void show_dict(object sender, EventArgs e)
        {
            this.ToDicWin(null, null);
        }

        internal void show_kb(object sender, EventArgs e)
        {
            this.vKeyBoardButton_Click(null, null);
        }

        internal void show_cutscreen(object sender, EventArgs e)
        {
            this.get_screen_shot_button_click(null, null);
        }

        private void show_help(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.obvodor.org.cn/index.php?m=Page&a=index&id=5");
            }
            catch { }
        }

        private void show_about(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.obvodor.org.cn/");
            }
            catch { }
        }

        private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Closing the menu before opening it forces a menu that is already open to open again
            // on a new right click.
            if (e.Button == System.Windows.Forms.MouseButtons.Right) {
                NotifyIconMenu.IsOpen = false;
                NotifyIconMenu.IsOpen = true;
            }
            //单击左键弹出设置窗口
            if (e.Button == System.Windows.Forms.MouseButtons.Left) {
                NotifyIconMenu.IsOpen = false;
                // When App.ShowWindow returns true, an existing settings window was handled and no
                // second one is created.
                if (App.ShowWindow(typeof(SettingsWindow).Name)) {
                    return;
                }
                var sw = new SettingsWindow();
                sw.Show();
                sw.Activate();
            }
        }

        /// <summary>
        /// Height and Width are set before Left and Top because MaxWinLeft and MaxWinTop subtract
        /// the current size; for example, a 1920 by 1040 work area with a 300 by 40 window gives
        /// Left 1619 and Top 999.
        /// </summary>
        private void initUI()
        {
            if (App.settings != null) {
                App.settings.InitTheme();
            }
            this.Topmost = true;
            this.Height = win_height;
            this.Width = App.settings.IconWinWidth;
            this.Left = MaxWinLeft;
            this.Top = MaxWinTop;
            update_button.Content = "update";

            // The work-area height is read once here and is not refreshed if the taskbar or screen
            // changes.
            this.maxWorkHeight = SystemParameters.WorkArea.Size.Height;

            initScreenShot();

            s1 = this.FindResource("animate_to_1") as Storyboard;
            s2 = this.FindResource("animate_to_2") as Storyboard;
            s3 = this.FindResource("animate_to_3") as Storyboard;

            // These storyboards are looked up once; expandTo and expand change the To value of the
            // first child of width_sb, which must be a DoubleAnimation.
            this.left_sb = this.FindResource("LeftAnimation") as Storyboard;
            this.width_sb = this.FindResource("WidthAnimation") as Storyboard;

            App.settings.IsShowMainWindow = false;

            TCRMConventer.initRules();
        }

        /// <summary>
        /// Runs a window on its own background STA thread, because WPF windows need STA, and
        /// IsBackground lets the process exit without waiting for it.
        /// </summary>
        private void NewWindowHandler()
        {
            Thread t = new Thread(new ThreadStart(ThreadStartingPoint));
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// Creates the dictionary window on the new thread and then blocks in Dispatcher.Run to
        /// pump that thread's messages; exceptions that end the loop are swallowed.
        /// </summary>
        private void ThreadStartingPoint()
        {
            App.dw = new DicViewWindow();
            try
            {
                System.Windows.Threading.Dispatcher.Run();
            }
            catch { }
        }

        /// <summary>
        /// Creates the candidate list window, binds the XAML to the shared settings, loads the
        /// special-character list at index 0 and publishes this window as App.mw.
        /// </summary>
        private void initData() {
            //初始化候选窗口
            App.cw = new CandidateListWindow();

            this.DataContext = this.settings;
            this.EmojiControl.ItemsSource = FBResource.get_list_by_index(0);
            App.mw = this;
        }

        /// <summary>
        /// Each step is queued with BeginInvoke, so other threads can call this; the steps run in
        /// queue order on the UI thread after the caller returns.
        /// </summary>
        public void HideWin_Dispatcher()
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.Hide();
            }));
            this.Dispatcher.BeginInvoke(new Action(() => {
                App.HideWindow(typeof(ScreenKeyBoardWindow).Name);
            }));
            this.Dispatcher.BeginInvoke(new Action(() => {
                Setting_Pop.IsOpen = false;
            }));
            this.Dispatcher.BeginInvoke(new Action(() => {
                SS_Pop.IsOpen = false;
            }));
            this.Dispatcher.BeginInvoke(new Action(() => {
                Trans_Type_Pop.IsOpen = false;
            }));
            this.Dispatcher.BeginInvoke(new Action(() => {
                update_pop.IsOpen = false;
            }));
        }

        /// <summary>
        /// Same queued approach as HideWin_Dispatcher, so Show runs on the UI thread whatever
        /// thread calls this.
        /// </summary>
        public void ShowWin_Dispatcher()
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.Show();
            }));
        }


        /// <summary>
        /// Highest Top that keeps the bottom edge win_border above the work-area bottom; the cast
        /// to int drops the fraction.
        /// </summary>
        public int MaxWinTop {
            get {
                return (int)(System.Windows.SystemParameters.WorkArea.Size.Height - this.Height - win_border);
            }
        }
        /// <summary>
        /// Highest Left that keeps the right edge win_border inside the work area; expand and
        /// initLocation clamp against it.
        /// </summary>
        public int MaxWinLeft {
            get {
                return (int)(System.Windows.SystemParameters.WorkArea.Size.Width - this.Width - win_border);
            }
        }

        /// <summary>
        /// DragMove throws when the left button is no longer pressed, so the exception is
        /// swallowed.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch { }
        }

        private void SelectTransTypeButton_Click(object sender, RoutedEventArgs e)
        {
            Trans_Type_Pop.IsOpen = true;
        }
        /// <summary>
        /// The sender's Tag becomes the translation type; a null Tag gives 0, and a Tag that is not
        /// numeric throws.
        /// </summary>
        private void ChangeTransTypeButton_Click(object sender, RoutedEventArgs e)
        {
            int index = Convert.ToInt32((sender as Button).Tag);

            settings.TransType = index;
            
            Trans_Type_Pop.IsOpen = false;
        }

        private void ChangeInputTypeButton_Click(object sender, RoutedEventArgs e)
        {
            settings.SwitchInputType();
        }

        /// <summary>
        /// Animates the width to w by rewriting the To value of the shared width animation before
        /// starting it.
        /// </summary>
        private void expandTo(int w) {
            (this.width_sb.Children[0] as DoubleAnimation).To = w;
            this.width_sb.Begin();
        }

        /// <summary>
        /// async void, so callers do not wait for the loop below and any exception in it goes to
        /// the dispatcher.
        /// </summary>
        private async void expand(bool isExpand)
        {
            DoubleAnimation ad = this.width_sb.Children[0] as DoubleAnimation;

            if (isExpand)
            {
                ad.To = width_expand;
            }
            else
            {
                ad.To = width_n_expand;
            }
            this.width_sb.Begin();
            if (isExpand)
            {
                // While the width grows, the position is checked 40 times so the right edge does
                // not slide past the work area; the delay is (3 × 100) / 40, which is 7 ms in
                // integer division, so the loop runs for about 280 ms plus scheduling time.
                int total_second = 3;
                int fq = 40;
                for (int i = 0; i < fq; i++)
                {
                    if (Left > MaxWinLeft)
                    {
                        initLocation();
                    }
                    await Task.Delay((total_second * 100) / fq);
                }
            }
        }


        private void ExpandOtherFuncButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Types the button's text into the focused application; the escape loop turns, for
        /// example, "a+b" into "a{+}b" so SendKeys does not read + as Shift.
        /// </summary>
        private void SpecialContentButton_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            if (bt == null) { return; }

            string str = bt.Content.ToString();

            string wstr = "";

            foreach (var item in str) {
                if (this.sendkeys_escape_chars.Contains(item)) {
                    wstr += "{" + item.ToString() + "}";
                }
                else {
                    wstr += item.ToString();
                }
            }
            try
            {
                // SendWait blocks until the keys are processed, and any failure is swallowed so a
                // bad string does nothing.
                System.Windows.Forms.SendKeys.SendWait(wstr);
            }
            catch { }

        }

        /// <summary>
        /// Swaps the special-character list and plays the matching animation; stateStory maps the
        /// index to a storyboard.
        /// </summary>
        public void change_current_special_str(int index) {
            this.EmojiControl.ItemsSource = FBResource.get_list_by_index(index);
            this.stateStory(index).Begin();
        }

        private Storyboard s1 { get; set; }
        private Storyboard s2 { get; set; }
        private Storyboard s3 { get; set; }

        private void init() {
            s1 = this.FindResource("animate_to_1") as Storyboard;
            s2 = this.FindResource("animate_to_2") as Storyboard;
            s3 = this.FindResource("animate_to_3") as Storyboard;
        }

        /// <summary>
        /// Index 2 and 3 choose their own storyboards, and any other value, including 0 and 1,
        /// falls back to s1.
        /// </summary>
        private Storyboard stateStory(int index) {
            if(index == 2) {
                return s2;
            }
            if(index == 3) {
                return s3;
            }
            return s1;
        }

        private void change_to_state_1(object sender, RoutedEventArgs e)
        {
            change_current_special_str(1);
        }
        private void change_to_state_2(object sender, RoutedEventArgs e)
        {
            change_current_special_str(2);
        }
        private void change_to_state_3(object sender, RoutedEventArgs e)
        {
            change_current_special_str(3);
        }

       

        private void ShowQueryWin_Click(object sender, RoutedEventArgs e)
        {
            DeveloperWindow queryWindow = new DeveloperWindow();
            queryWindow.Show();
        }

        private void CloseApp(object sender, RoutedEventArgs e)
        {

            System.Windows.Application.Current.Shutdown();
        }

        private void ToDicWin(object sender, RoutedEventArgs e) {
            if (App.ShowWindow(typeof(DicViewWindow).Name)){
                return;
            }

            App.ShowDictWindow();
        }

        private void TestIME(object sender, RoutedEventArgs e) {
            if (App.ShowWindow(typeof(AutoTest).Name)) { return; }

            AutoTest at = new AutoTest();
            at.Show();
            at.Activate();
        }

        private void ToSettings(object sender, RoutedEventArgs e) {
            if (App.ShowWindow(typeof(Settings).Name)) {
                return;
            }
            int tabGroupIndex = Convert.ToInt32((sender as Button).Tag);

            Window ws = new Settings(tabGroupIndex);
            ws.Show();
            ws.Activate();
        }

        private void ToHelpWin(object sender, RoutedEventArgs e) {

            App.ShowWindow(typeof(HelpWindow).Name);
        }

        private void vKeyBoardButton_Click(object sender, RoutedEventArgs e)
        {
            if (App.ShowWindow(typeof(ScreenKeyBoardWindow).Name))
            {
                return;
            }
            ScreenKeyBoardWindow kb = new ScreenKeyBoardWindow();
            kb.Show();
        }


        /// <summary>
        /// Runs when the window is loaded and has a native handle, which the style change needs.
        /// </summary>
        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            //将窗口设为不可激活
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            int GWL_EXSTYLE = -20;
            // Reads the current extended style (GWL_EXSTYLE, -20) and ORs in WS_EX_NOACTIVATE,
            // keeping the existing flags, so clicking the strip does not take focus from the
            // window being typed into.
            SetWindowLong(hWnd, GWL_EXSTYLE, new IntPtr(CandidateListWindow.GetWindowLong(hWnd, GWL_EXSTYLE) | 0x08000000));
        }

        private async void win_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private async void win_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void EmotionButton_Click(object sender, RoutedEventArgs e)
        {
            SS_Pop.IsOpen = true;
        }

        private void Hide_SS_Pop_Button_Click(object sender, RoutedEventArgs e)
        {
            SS_Pop.IsOpen = false;
        }

        /// <summary>
        /// Nudging HorizontalOffset up and back makes WPF recompute each popup's position, because
        /// open popups do not follow their placement target when the window moves.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            this.update_pop.HorizontalOffset += 0.1;
            this.update_pop.HorizontalOffset -= 0.1;

            this.SS_Pop.HorizontalOffset += 0.1;
            this.SS_Pop.HorizontalOffset -= 0.1;

            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Clamps the left, bottom and right edges into the work area; for example, Left 1700 with
        /// MaxWinLeft 1619 becomes 1619.
        /// </summary>
        private void initLocation() {
            if (Left < 0) {
                Left = 0;
            }

            if (Top > MaxWinTop) {
                Top = MaxWinTop;
            }

            if (Left > MaxWinLeft) {
                Left = MaxWinLeft;
            }
        }

        private void win_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            initLocation();
        }

        /// <summary>
        /// Opens the developer window only when App.IsDev is set, and restores it to normal state
        /// if it was minimised.
        /// </summary>
        private void win_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!App.IsDev)
            {
                return;
            }

            if (App.ShowWindow(typeof(DeveloperWindow).Name))
            {
                return;
            }
            DeveloperWindow dw = new DeveloperWindow();
            dw.Show();
            dw.Activate();
            dw.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Capture service and last capture size live on App, so they outlive this window; lastSize
        /// is null until the first capture finishes.
        /// </summary>
        ScreenCaputre screenCaputre { get { return App.screenCaputre; } }
        Size? lastSize { 
            get { return App.lastSize; }
            set { App.lastSize = value; }
        }

        /// <summary>
        /// Subscribes once, during initUI; the handlers show this window again whether the capture
        /// succeeds or is cancelled.
        /// </summary>
        private void initScreenShot() {
            this.screenCaputre.ScreenCaputred += OnScreenCaputred;
            this.screenCaputre.ScreenCaputreCancelled += OnScreenCaputreCancelled;
        }

        void OnScreenCaputreCancelled(object sender, EventArgs e)
        {
            this.Show();
            this.Focus();
        }


        BitmapSource screen_shot_bmp { get; set; }
        Window screen_shot_win { get; set; }

        //截屏success之后
        void OnScreenCaputred(object sender, ScreenCaputredEventArgs e)
        {
            // Records the captured size, which get_screen_shot_button_click passes to the next
            // StartCaputre call.
            lastSize = new Size(e.Bmp.Width, e.Bmp.Height);

            this.Show();
            BitmapSource bmp = e.Bmp;

            Window win = new Window {
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // Kept in fields so Bc_Click and Bs_Click can reach them; a newer capture replaces
            // both.
            screen_shot_bmp = bmp;
            screen_shot_win = win;
            // Dividing by the display scaling makes the preview match the captured area on screen;
            // for example, Width 1920 at scaling 1.5 gives a 1280-unit canvas.
            double scaling = DisplaySettings.Scaling;

            Canvas canvas = new Canvas
            {
                Width = bmp.Width / scaling,
                Height = bmp.Height / scaling,
                Background = new ImageBrush(bmp)
                {
                    Stretch = Stretch.Fill
                }
            };

            Grid main_grid = new Grid();

            Button saveButton = new Button
            {
                Content = "保存",
                Width = 90,
                Height = 35,
                Style = (FindResource("DarkBackButtonStyle") as Style)
            };
            Button copyButton = new Button
            {
                Content = "复制",
                Width = 90,
                Height = 35,
                Style = (FindResource("DarkBackButtonStyle") as Style)
            };

            saveButton.Click += Bs_Click;
            copyButton.Click += Bc_Click;

            // Semi-transparent bar (alpha 90) aligned to the bottom-right of the grid.
            StackPanel sp = new StackPanel
            {
                Background = new SolidColorBrush { Color = Color.FromArgb(90, 0, 0, 0) },
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            sp.Children.Add(saveButton);
            sp.Children.Add(copyButton);

            // The StackPanel is added after the canvas, so it is drawn on top and the buttons
            // float over the image.
            main_grid.Children.Add(canvas);
            main_grid.Children.Add(sp);

            win.Content = main_grid;
            win.Show();
            win.Activate();
            win.Focus();
        }

        /// <summary>
        /// Copies the capture to the clipboard and closes the preview.
        /// </summary>
        private void Bc_Click(object sender, RoutedEventArgs e)
        {
            if (screen_shot_bmp != null)
            {
                Clipboard.SetImage(screen_shot_bmp);
            }
            this.screen_shot_win.Close();
        }

        /// <summary>
        /// Encodes the clipboard's current image as a one-frame PNG; FileMode.Create replaces any
        /// existing file at filePath.
        /// </summary>
        public static void SaveClipboardImageToFile(string filePath)
        {
            BitmapSource image = Clipboard.GetImage();
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            {
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image)); 
                 
                encoder.Save(fileStream);
            }
        }

        /// <summary>
        /// The image is put on the clipboard first because SaveClipboardImageToFile reads it from
        /// there, not from screen_shot_bmp.
        /// </summary>
        private void Bs_Click(object sender, RoutedEventArgs e)
        {
            if (screen_shot_bmp != null)
            {
                Clipboard.SetImage(screen_shot_bmp);
            }


            var saveDialog = new SaveFileDialog();
            // Default name is "SelvaVia_Screen_Shot_" plus the current time as
            // yyyy-MM-dd-HH-mm-ss, so names sort by time.
            saveDialog.FileName = String.Format("{0}_{1}", "SelvaVia_Screen_Shot", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
            saveDialog.DefaultExt = ".png";
            saveDialog.Filter = "PNG(*.png)|*.png";

            if (saveDialog.ShowDialog() == true)
            {
                try
                {
                    SaveClipboardImageToFile(saveDialog.FileName);
                }
                catch (Exception exc)
                {
                    System.Windows.MessageBox.Show(exc.Message);
                }
                // The preview closes after a confirmed save even if the save failed and showed an
                // error; cancelling the dialog leaves it open.
                this.screen_shot_win.Close();
            }
        }

        /// <summary>
        /// Starts a capture with the previous capture's size, or null before the first one.
        /// </summary>
        private void get_screen_shot_button_click(object sender, RoutedEventArgs e) {
            this.screenCaputre.StartCaputre(10, this.lastSize);
        }

        private void Grid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Setting_Pop.IsOpen = true;
        }

        /// <summary>
        /// A disabled popup is only opened; otherwise the server is queried on the UI thread, which
        /// can block until it answers.
        /// </summary>
        private void ShowUpdatePop(object sender, MouseButtonEventArgs e)
        {
            if (!update_pop.IsEnabled)
            {
                update_pop.IsOpen = true;
                return;
            }

            var ud = Server.GetUpdateData();

            if (ud != null)
            {
                this.update_title_text.Text = "a new version is released";
                this.update_content_text.Text = "";
                update_button.IsEnabled = true;

                // update_app downloads from this URL, so it must be set here before the update
                // button can be used.
                App.update_url = ud.UpdateFile;
            }
            else
            {
                this.update_title_text.Text = "no available update";
                this.update_content_text.Text = "";
                update_button.IsEnabled = false;
            }
            update_pop.IsOpen = true;
        }

        /// <summary>
        /// Takes an object so it fits thread-start style delegates; Process.Start can return null
        /// when no new process starts, and the wait is skipped then.
        /// </summary>
        void start_exe(object oname)
        {
            var pro = System.Diagnostics.Process.Start(oname as String);
            if (pro != null)
            {
                pro.WaitForExit();
            }
        }

        /// <summary>
        /// Without overwrite, the framework's ExtractToDirectory is used and fails on existing
        /// files; with overwrite, each entry is written on its own.
        /// </summary>
        public static void ExtractToDirectory(ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            // If overwriting is required, it's necessary to use ZipArchiveEntry.ExtractToFile,
            // since it provides the correct overload.
            // In this case, it's the one taking 3 parameters - the third being overwrite.

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.Combine(destinationDirectoryName, file.FullName);

                // Entries with an empty Name are folder entries, since their FullName ends with a
                // separator, so only the folder is created.
                if (file.Name == "")
                {// Assuming Empty for Directory
                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                    continue;
                }
                file.ExtractToFile(completeFileName, true);
            }
        }

        /// <summary>
        /// Needs confirmation from App.BeforeImportantOP; the grid is disabled and the ring shown
        /// while the download runs.
        /// </summary>
        private async void update_button_click(object sender, RoutedEventArgs e)
        {
            if (!App.BeforeImportantOP("click ok to continue")) {
                return;
            }
            update_pop_main_grid.IsEnabled = false;
            this.UpdateRing.Visibility = System.Windows.Visibility.Visible;

            this.update_content_text.Text = "downloading..";
            // update_app runs on a thread-pool thread, so the UI keeps responding during the
            // download.
            Task task = new Task(update_app);
            task.Start();
            try
            {
                // Awaiting the task rethrows a download error here, so the catch can restore the
                // popup.
                await task;
            }
            catch (Exception err)
            {
                // A failed download leaves the popup usable and says why.
                UpdateRing.Visibility = System.Windows.Visibility.Hidden;
                update_pop_main_grid.IsEnabled = true;
                this.update_content_text.Text = err.Message;
                return;
            }

            await Task.Delay(1000);

            UpdateRing.Visibility = System.Windows.Visibility.Hidden;
            update_pop_main_grid.IsEnabled = true;

            this.update_content_text.Text = "done,soon begin update";

            await System.Threading.Tasks.Task.Delay(500);

            // Starts the downloaded program with the current version as its only argument, then
            // ends this application.
            System.Diagnostics.Process.Start(update_exe_path, App.version.ToString());
            System.Windows.Application.Current.Shutdown();

        }

        /// <summary>
        /// Blocking download of App.update_url to update_exe_path, run only inside the task started
        /// by update_button_click.
        /// </summary>
        private static void update_app()
        {
            using (System.Net.WebClient webClient = new System.Net.WebClient())
            {
                webClient.DownloadFile(App.update_url, update_exe_path);
            }
        }

        private void Hide_Update_Pop_Button_Click(object sender, RoutedEventArgs e)
        {
            this.update_pop.IsOpen = false;
        }

        private void ToSettingsWinButton_Click(object sender, RoutedEventArgs e)
        {
            if (App.ShowWindow(typeof(SettingsWindow).Name))
            {
                return;
            }
            var window = new SettingsWindow();
            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Shrinks the strip back to the configured icon width with the same width animation.
        /// </summary>
        private void config_Icon_click(object sender, RoutedEventArgs e) {
            expandTo(App.settings.IconWinWidth);
        }

        /// <summary>
        /// Settings are saved each time the settings popup closes, so changes made in it persist.
        /// </summary>
        private void Setting_Pop_Closed(object sender, EventArgs e)
        {
            App.settings.Save();
        }

        private void InputModeToggleButton_Click(object sender, RoutedEventArgs e)
        {
            settings.SwitchInputType();
        }

        private void NotifyIcon_Deactivated(object sender, EventArgs e)
        {
            this.NotifyIconMenu.IsOpen = false;
        }
    }
}
