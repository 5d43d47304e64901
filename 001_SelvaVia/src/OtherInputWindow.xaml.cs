/*
 * A topmost strip window across the bottom of the work area that shows a horizontally scrolling
 * list of strings and types a clicked entry into the active application with SendKeys. win_show
 * slides the strip up when needed, loads the list for a state index from FBResource, publishes it
 * through SL so the SourceList bindings refresh, rewinds the scroll viewer and plays that state's
 * storyboard; win_hide slides it below the screen. The storyboards are looked up in the
 * constructor, while mainScrollViewer is assigned by the viewer's Loaded handler, which win_show
 * and the roll buttons depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace SelvaVia
{
    /// <summary>
    /// OtherInPutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OtherInputWindow : Window,INotifyPropertyChanged
    {
        /// <summary>
        /// Milliseconds to wait after the new list is published before rewinding the scroll viewer.
        /// </summary>
        private const int scrollResetDelay = 50;

        [DllImport("user32.dll")]  
        public extern static int SetWindowLong(IntPtr hWnd, int index, IntPtr dw);

        #region 成员变量

        #region 阶段一

        Storyboard topStory { get; set; }

        #endregion

        #region 阶段二
        private double n_scroll
        {
            get;set;
        }

        public AnimateScrollVier mainScrollViewer
        {
            get;
            set;
        }

        /// <summary>
        /// Read once at construction; the window's width, its resting position and the scroll step
        /// all derive from this size.
        /// </summary>
        double work_width = SystemParameters.WorkArea.Size.Width;
        double work_height = SystemParameters.WorkArea.Size.Height;

        double win_height = 40;

        #endregion

        #region 通用

        private List<String> sl
        {
            get;set;
        }

        public List<String> SL
        {
            get { return sl; }
            // Raises the change on every assignment, even of the same list, which setResource
            // relies on to refresh the bindings.
            set { sl = value; Notify("SL"); }
        }

        private string sendKeysSpecialChars = "%^&()~+{}";
        #endregion



        #endregion

        #region 初始化
        public OtherInputWindow()
        {
            InitializeComponent();
            topStory = this.FindResource("TopAnimation") as Storyboard;
            init();
            // Starts 50 above the work area bottom, exactly 10 from win_show's target of
            // work_height - 40, so the first win_show does not animate.
            this.Top = work_height - 50;
            this.Left = 0;
            this.Width = work_width;
            this.Topmost = true;
            this.Show();
            this.SourceList.DataContext = this;
            // Step for the roll buttons: two thirds of the work area width, e.g. 1280 for a
            // 1920-wide area.
            n_scroll = work_width * 2.0 / 3;
        }
        #endregion

        #region 功能接口
        public async void win_show(int index)
        {
            // After win_hide the gap is 90 (Top at work_height + 50 against work_height - 40), so
            // the strip slides up; gaps of 10 or less are left as they are.
            if (Math.Abs(this.Top - (work_height - win_height)) > 10)
            {
                TopAnimate(work_height - win_height);
            }
            // Assigns the private backing property directly, which raises nothing; the
            // notification comes from SL in setResource.
            sl = FBResource.get_list_by_index(index);
            Task get_resource_task = new Task(() => setResource());
            get_resource_task.Start();
            await get_resource_task;
            await Task.Delay(scrollResetDelay);
            mainScrollViewer.toStart();
            stateStory(index).Begin();
        }

        void setResource()
        {
            SL = sl;
        }


        public void win_hide()
        {
            TopAnimate(work_height + 50);
        }

        private async void TopAnimate(double n)
        {
            (topStory.Children[0] as DoubleAnimation).To = n;
            topStory.Begin();
            await Task.Delay(500);
            // Top keeps the end value once the animation is removed.
            this.Top = n;
            topStory.Stop();
        }
        #endregion

        #region 控件实现事件

        private void SpecialContentButton_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null)
            {
                return;
            }
            String s = b.Content.ToString();
            String keyString = "";
            // Characters listed in sendKeysSpecialChars are wrapped in braces so SendKeys types them
            // literally instead of reading them as modifiers or groups, e.g. "(a)" becomes "{(}a{)}".
            foreach (char c in s)
            {
                if (sendKeysSpecialChars.Contains(c))
                {
                    keyString += "{"+c.ToString()+"}";
                }
                else
                {
                    keyString += c.ToString();
                }
            }

            try
            {
                System.Windows.Forms.SendKeys.SendWait(keyString);
            }
            catch 
            { 
            
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            AnimateScrollVier scrollViewer = sender as AnimateScrollVier;
            // A positive delta (wheel rolled away from the user) scrolls left; marking the event
            // handled keeps the default scrolling from also running.
            if (e.Delta > 0)
            {
                scrollViewer.LineLeft();
            }
            else
            {
                scrollViewer.LineRight();
            }
            e.Handled = true;
        }

        private void Roll_Left_Button_Click(object sender, RoutedEventArgs e)
        {
            mainScrollViewer.LineLeft(n_scroll);
        }

        private void Roll_Right_Button_Click(object sender, RoutedEventArgs e)
        {
            mainScrollViewer.LineRight(n_scroll);
        }

        private void mainScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Within this class this is where mainScrollViewer gets its value; win_show and the
            // roll buttons use it.
            mainScrollViewer = sender as AnimateScrollVier;
        }

        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            var HWND = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            var GWL_EXSTYLE = (-20);
            // Reads the window's extended style, ORs in one more bit and writes it back, so the
            // existing style bits are kept.
            OtherInputWindow.SetWindowLong(HWND, GWL_EXSTYLE, (IntPtr)(CandidateListWindow.GetWindowLong(HWND, GWL_EXSTYLE) | 0x08000000));
        }
        #endregion

        #region button click
        private void win_hide_button_click(object sender, RoutedEventArgs e)
        {
            win_hide();
        }
        #endregion

        #region animate_store相关

        Storyboard s1 { get; set; }
        Storyboard s2 { get; set; }
        Storyboard s3 { get; set; }


        void init()
        {
            this.s1 = this.FindResource("animate_to_1") as Storyboard;
            this.s2 = this.FindResource("animate_to_2") as Storyboard;
            this.s3 = this.FindResource("animate_to_3") as Storyboard;
        }

        private Storyboard stateStory(int index)
        {
            // Indexes 2 and 3 pick their own storyboards; every other value, including 1, 0 or
            // out-of-range input, falls back to s1.
            if (index == 2)
            {
                return s2;
            }
            else if (index == 3)
            {
                return s3;
            }
            else
            {
                return s1;
            }
        }

        private void change_to_state_1(object sender, RoutedEventArgs e)
        {
            this.win_show(1);
        }

        private void change_to_state_2(object sender, RoutedEventArgs e)
        {
            this.win_show(2);
        }


        private void change_to_state_3(object sender, RoutedEventArgs e)
        {
            this.win_show(3);
        }
        #endregion

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string PropName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }
        #endregion

    }
}
