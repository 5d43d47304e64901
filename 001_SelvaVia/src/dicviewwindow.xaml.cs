#pragma warning disable 1591

namespace SelvaVia {
    
    
    /// <summary>
    /// DicViewWindow
    /// </summary>
    public class DicViewWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        #line 34 "..\..\dict\dicviewwindow.xaml"
        public System.Windows.Media.Animation.Storyboard width_sb { get; set; }
        
        #line default
        #line hidden
        
        
        #line 35 "..\..\dict\dicviewwindow.xaml"
        public System.Windows.Media.Animation.Storyboard grid_width_sb { get; set; }
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\dict\dicviewwindow.xaml"
        public string UIDictListName;
        
        #line default
        #line hidden
        
        
        #line 37 "..\..\dict\dicviewwindow.xaml"
        public string UIDictSetName;
        
        #line default
        #line hidden
        
        private const int msgButtonHeight = 28;
        
        internal SelvaVia.DicViewWindow win;
        
        #line 142 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.Grid AutoMessageGrid;
        
        #line default
        #line hidden
        
        #line 151 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.Button MsgButton;
        
        #line default
        #line hidden
        
        #line 167 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.Grid MainContentGrid;
        
        #line default
        #line hidden
        
        #line 169 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.TextBox UserInputTextBox;
        
        #line default
        #line hidden
        
        #line 173 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.ListBox WordsListBox;
        
        #line default
        #line hidden
        
        #line 209 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.WebBrowser webcontrol;
        
        #line default
        #line hidden
        
        #line 227 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.Grid DictSettingsGrid;
        
        #line default
        #line hidden
        
        
        #line 293 "..\..\dict\dicviewwindow.xaml"
        internal System.Windows.Controls.Grid LoadedDictListGrid;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public Dict dict {
            get {
                return App.dict;
            }
        }
        
        private System.Windows.Threading.DispatcherTimer _resizeTimer = new System.Windows.Threading.DispatcherTimer() {
            Interval = System.TimeSpan.FromMilliseconds(100),
            IsEnabled = false
        };
        
        public DicViewWindow() {
            this.InitializeComponent();
            this.DataContext = App.dict;
            App.dict.dw = this;
            this.Name = "DicViewWindow";
            this.init();
        }
        
        private void init() {
            this.initUI();
            if (!this.dict.isFirstLoad) {
                this.dict.ReLoad();
            }
        }
        
        private void initUI() {
            this.width_sb = this.FindResource("WidthAnimation") as System.Windows.Media.Animation.Storyboard;
            this.grid_width_sb = this.FindResource("GridWidthAnimation") as System.Windows.Media.Animation.Storyboard;
            this.DictSettingsGrid.Width = this.LoadedDictListGrid.Width = 0d;
            this.UIDictListName = this.LoadedDictListGrid.Name;
            this.UIDictSetName = this.DictSettingsGrid.Name;
            this._resizeTimer.Tick += new System.EventHandler(this._resizeTimer_Tick);
        }
        
        private void delete_dict_button_click(object sender, System.Windows.RoutedEventArgs e) {
            if (!App.BeforeImportantOP("点击确认以继续删除操作")) {
                return;
            }
            SelvaVia.dict.DictTableBase table = (sender as System.Windows.Controls.Button).Tag as SelvaVia.dict.DictTableBase;
            this.dict.RemoveDict(table);
        }
        
        private System.Collections.Generic.List<string> WordList {
            set {
                this.WordsListBox.ItemsSource = null;
                this.WordsListBox.ItemsSource = value;
            }
        }
        
        private void WordsListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            string word = this.dict.SelectedWord;
            if (string.IsNullOrWhiteSpace(this.dict.SelectedWord)) {
                return;
            }
            string explanation = this.dict.GetExplanation(word);
            if (string.IsNullOrWhiteSpace(explanation)) {
                this.webcontrol.Navigate("about:blank");
            } else {
                this.webcontrol.NavigateToString(explanation);
            }
            this.dict.ReadWordList.Remove(word);
            this.dict.ReadWordList.Insert(0, word);
            if (this.dict.ReadWordList.Count > 10) {
                this.dict.ReadWordList.RemoveAt(this.dict.ReadWordList.Count - 1);
            }
        }
        
        private void UserInputTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            string text = this.UserInputTextBox.Text;
            if (string.IsNullOrWhiteSpace(text)) {
                return;
            }
            this.WordList = this.dict.GetWords(text);
        }
        
        private async void AddDictButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.FileName = "SartDict or Mdict";
            dialog.DefaultExt = ".ifo|.mdx";
            dialog.Filter = "(*.ifo, *.mdx)|*.ifo;*.mdx";
            if (dialog.ShowDialog() == true) {
                string fileName = dialog.FileName;
                this.dict.awaitAction("await reading dict " + fileName);
                await this.dict.AddDictAsync(fileName);
                this.dict.endAction();
            }
        }
        
        private async void Button_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        }
        
        private void DGMenu_SelectAll(object sender, System.Windows.RoutedEventArgs e) {
            this.dict.SelectAllDict(true);
        }
        
        private void DGMenu_SelectNone(object sender, System.Windows.RoutedEventArgs e) {
            this.dict.SelectAllDict(false);
        }
        
        private void DGDeleteButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (this.dict.SelectedCount == 0) {
                this.dict.UserMsg += "[None Selected.]  ";
                return;
            }
            if (!App.BeforeImportantOP("点击确认以继续删除操作")) {
                return;
            }
            this.dict.RemoveSelectedDict();
        }
        
        private void grid_width_animate(int n, string name) {
            // Each grid gets its own copy, so starting one does not stop the other.
            System.Windows.Media.Animation.Storyboard sb = this.width_sb.Clone();
            System.Windows.Media.Animation.DoubleAnimation animation = sb.Children[0] as System.Windows.Media.Animation.DoubleAnimation;
            System.Windows.Media.Animation.Storyboard.SetTargetName(animation, name);
            animation.To = n;
            sb.Begin(this);
        }
        
        private void show_dict_settings_button_click(object sender, System.Windows.RoutedEventArgs e) {
            this.Show_DictSettingsGrid();
        }
        
        private void Show_DictSettingsGrid() {
            double width = this.ActualWidth - this.LoadedDictListGrid.Width - 12d;
            this.grid_width_animate((int)width, this.UIDictSetName);
        }
        
        private void ShowDictSettingButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.grid_width_animate(200, this.UIDictListName);
        }
        
        private void HideDictSettingButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.grid_width_animate(0, this.UIDictListName);
            if (this.DictSettingsGrid.Width > 1d) {
                double width = this.ActualWidth - 20d;
                this.grid_width_animate((int)width, this.UIDictSetName);
            }
        }
        
        private void win_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            this._resizeTimer.IsEnabled = true;
            this._resizeTimer.Stop();
            this._resizeTimer.Start();
        }
        
        private void save_dict_config(object sender, System.Windows.RoutedEventArgs e) {
            if (this.dict.Save()) {
                this.dict.UserMsg += "[all configs saved.]  ";
            }
        }
        
        private void CloseMessageButton(object sender, System.Windows.RoutedEventArgs e) {
            this.AutoMessageGrid.BeginAnimation(System.Windows.FrameworkElement.HeightProperty, new System.Windows.Media.Animation.DoubleAnimation(msgButtonHeight, 0d, System.TimeSpan.FromSeconds(0.2)));
            this.dict.UserMsg = "";
        }
        
        public void ShowMsgButton() {
            this.AutoMessageGrid.BeginAnimation(System.Windows.FrameworkElement.HeightProperty, new System.Windows.Media.Animation.DoubleAnimation(0d, msgButtonHeight, System.TimeSpan.FromSeconds(0.2)));
        }
        
        private void VisitObvoDorNet(object sender, System.Windows.RoutedEventArgs e) {
            System.Diagnostics.Process.Start("http://www.langtools.example/");
        }
        
        private void MsgButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
        }
        
        private void MsgButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
        }
        
        private void ToggleButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.WordsListBox_SelectionChanged(null, null);
        }
        
        private void win_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            this.dict.Close();
            this.dict.Save();
        }
        
        private void ZoomInc(object sender, System.Windows.RoutedEventArgs e) {
            this.webcontrol.Focus();
            Keyboard.Press(System.Windows.Input.Key.LeftCtrl);
            Keyboard.Press(System.Windows.Input.Key.OemPlus);
            Keyboard.Release(System.Windows.Input.Key.LeftCtrl);
            Keyboard.Release(System.Windows.Input.Key.OemPlus);
        }
        
        private void ZoomDec(object sender, System.Windows.RoutedEventArgs e) {
            this.webcontrol.Focus();
            Keyboard.Press(System.Windows.Input.Key.LeftCtrl);
            Keyboard.Press(System.Windows.Input.Key.OemMinus);
            Keyboard.Release(System.Windows.Input.Key.LeftCtrl);
            Keyboard.Release(System.Windows.Input.Key.OemMinus);
        }
        
        private void Zoom(object sender, System.Windows.RoutedEventArgs e) {
            this.webcontrol.Focus();
            Keyboard.Press(System.Windows.Input.Key.LeftCtrl);
            Keyboard.Type("0");
            Keyboard.Release(System.Windows.Input.Key.LeftCtrl);
        }
        
        private void ReadWordButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            string word = ((sender as System.Windows.Controls.Button).Content as System.Windows.Controls.TextBlock).Text;
            if (string.IsNullOrWhiteSpace(word)) {
                return;
            }
            this.dict.SelectedWord = word;
            this.WordsListBox_SelectionChanged(null, null);
        }
        
        private void _resizeTimer_Tick(object sender, System.EventArgs e) {
            this._resizeTimer.IsEnabled = false;
            if (this.DictSettingsGrid.Width > 1d) {
                this.Show_DictSettingsGrid();
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/SelvaVia;component/dict/dicviewwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\dict\dicviewwindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.win = ((SelvaVia.DicViewWindow)(target));
            
            #line 22 "..\..\dict\dicviewwindow.xaml"
            this.win.SizeChanged += new System.Windows.SizeChangedEventHandler(this.win_SizeChanged);
            
            #line default
            #line hidden
            
            #line 23 "..\..\dict\dicviewwindow.xaml"
            this.win.Closing += new System.ComponentModel.CancelEventHandler(this.win_Closing);
            
            #line default
            #line hidden
            return;
            case 2:
            this.AutoMessageGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.MsgButton = ((System.Windows.Controls.Button)(target));
            
            #line 151 "..\..\dict\dicviewwindow.xaml"
            this.MsgButton.MouseEnter += new System.Windows.Input.MouseEventHandler(this.MsgButton_MouseEnter);
            
            #line default
            #line hidden
            
            #line 152 "..\..\dict\dicviewwindow.xaml"
            this.MsgButton.MouseLeave += new System.Windows.Input.MouseEventHandler(this.MsgButton_MouseLeave);
            
            #line default
            #line hidden
            
            #line 157 "..\..\dict\dicviewwindow.xaml"
            this.MsgButton.Click += new System.Windows.RoutedEventHandler(this.CloseMessageButton);
            
            #line default
            #line hidden
            return;
            case 4:
            
            #line 164 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.VisitObvoDorNet);
            
            #line default
            #line hidden
            return;
            case 5:
            this.MainContentGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 6:
            this.UserInputTextBox = ((System.Windows.Controls.TextBox)(target));
            
            #line 169 "..\..\dict\dicviewwindow.xaml"
            this.UserInputTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.UserInputTextBox_TextChanged);
            
            #line default
            #line hidden
            return;
            case 7:
            this.WordsListBox = ((System.Windows.Controls.ListBox)(target));
            
            #line 173 "..\..\dict\dicviewwindow.xaml"
            this.WordsListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.WordsListBox_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 8:
            
            #line 201 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ShowDictSettingButton_Click);
            
            #line default
            #line hidden
            return;
            case 9:
            this.webcontrol = ((System.Windows.Controls.WebBrowser)(target));
            return;
            case 11:
            
            #line 215 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.Zoom);
            
            #line default
            #line hidden
            return;
            case 12:
            
            #line 216 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ZoomDec);
            
            #line default
            #line hidden
            return;
            case 13:
            
            #line 217 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ZoomInc);
            
            #line default
            #line hidden
            return;
            case 14:
            this.DictSettingsGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 15:
            
            #line 245 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DGDeleteButton_Click);
            
            #line default
            #line hidden
            return;
            case 16:
            
            #line 248 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.save_dict_config);
            
            #line default
            #line hidden
            return;
            case 17:
            
            #line 259 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DGMenu_SelectAll);
            
            #line default
            #line hidden
            return;
            case 18:
            
            #line 262 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DGMenu_SelectNone);
            
            #line default
            #line hidden
            return;
            case 19:
            
            #line 265 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DGDeleteButton_Click);
            
            #line default
            #line hidden
            return;
            case 21:
            this.LoadedDictListGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 22:
            
            #line 299 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.HideDictSettingButton_Click);
            
            #line default
            #line hidden
            return;
            case 24:
            
            #line 315 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.show_dict_settings_button_click);
            
            #line default
            #line hidden
            return;
            case 25:
            
            #line 349 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AddDictButton_Click);
            
            #line default
            #line hidden
            
            #line 350 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Button_MouseRightButtonUp);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 10:
            
            #line 208 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ReadWordButton_Click);
            
            #line default
            #line hidden
            break;
            case 20:
            
            #line 270 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.delete_dict_button_click);
            
            #line default
            #line hidden
            break;
            case 23:
            
            #line 308 "..\..\dict\dicviewwindow.xaml"
            ((System.Windows.Controls.Primitives.ToggleButton)(target)).Click += new System.Windows.RoutedEventHandler(this.ToggleButton_Click);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
