/*
 * Installs an input method and its companion program into a fixed folder under Program Files,
 * driving a progress display as it goes. The constructor starts a slide timer and launches the
 * install at once through BeginInstall; Storyboard_Completed runs the same installmain sequence.
 * installmain chains five steps: uninstall, copy files, install the redistributables, register,
 * complete. Each step runs on a background task and then adds its share to nprograss: 10 + 30 + 35
 * + 10 + 15 = 100. The steps share issuccessInstall and error_msg. A step that fails clears the
 * flag, and installmain stops at the next check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Microsoft.VisualBasic.FileIO;

using Microsoft.Win32;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelvaVia;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SelvaVia_Installer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑 
    /// </summary>
    public partial class MainWindow : UWPWindow, INotifyPropertyChanged
    {
        // Don't change app_path
        const string app_path = @"c:\Program Files\SelvaVia";
        /// <summary>
        /// Files already in ime_path are renamed into old_ime_path before the new files are copied
        /// over them (see delete_ime_file).
        /// </summary>
        const string ime_path = @"c:\Program Files\SelvaVia\IME";
        const string old_ime_path = @"c:\Program Files\SelvaVia\IME\old";
        const string AppName = "SelvaVia";

        public MainWindow()
        {
            InitializeComponent();

            slideTimer.Tick += slideTimer_Tick;
            // Each slide stays for 3.5 seconds.
            slideTimer.Interval = new TimeSpan(0, 0, 0, 3, 500);
            slideTimer.Start();

            // Bindings to msg, nprograss and PrograssString resolve against this window, which
            // raises PropertyChanged for them through Notify.
            this.DataContext = this;
            BeginInstall();
        }
        private async void test() {
            nprograss = 0;
            for (int i = 0; i < 10; i++)
            {
                nprograss += 10;
                await Task.Delay(500);
            }
        }

        //16.04.18 add UWP Style
        void animateProgressText()
        {
            // Moves ProgressText to a margin of 10 right and 70 bottom over 0.3 s.
            this.ProgressText.BeginAnimation(MarginProperty, new ThicknessAnimation(new Thickness(0,0,10,70), TimeSpan.FromSeconds(0.3)));
        }
        
        /// <summary>
        /// This is async void, so the constructor returns before the install ends. On success it
        /// reveals the close controls, starts selvavia.exe if the file exists, waits 0.7 s and
        /// animates the text, and any exception from the launch is swallowed. On failure it hides
        /// InstallGrid and shows error_msg in a message box.
        /// </summary>
        public async void BeginInstall()
        {
            await installmain();
            isNormalClose = true;
            if (isSuccessInstall)
            {
                CloseButton.Visibility = Visibility.Visible;
                CloseGrid.Visibility = Visibility.Visible;
                
                try
                {
                    string path = @"c:\Program Files\SelvaVia\selvavia.exe";
                    if (File.Exists(path))
                    {
                        Process.Start(path);
                    }
                    await Task.Delay(700);
                    animateProgressText();
                }
                catch
                {

                }
            }
            else
            {
                InstallGrid.Visibility = Visibility.Hidden;
                msg = "安装失败." + error_msg;
                MessageBox.Show(msg);
                isNormalClose = false;
            }
        }
        /// <summary>
        /// The 32-bit redistributable is always installed; the 64-bit one is installed only on a
        /// 64-bit OS (see install_VC_Net).
        /// </summary>
        string vc_64 = @"vcRedistD14\VC_redist.x64.exe";
        string vc_32 = @"vcRedistD14\VC_redist.x86.exe";
        /// <summary>
        /// The quotes are part of the string, so the path with spaces reaches regsvr32 as a single
        /// argument.
        /// </summary>
        string ime32 = @"""c:\Program Files\SelvaVia\IME\FB_IME32.dll""";
        string ime64 = @"""c:\Program Files\SelvaVia\IME\FB_IME64.dll""";
        Boolean is64BitSystem = Environment.Is64BitOperatingSystem;

        DispatcherTimer slideTimer = new DispatcherTimer();

        /// <summary>
        /// This field is written from background step tasks through isSuccessInstall, and
        /// installmain reads it after each await.
        /// </summary>
        Boolean issuccessInstall = true;
        string error_msg = "";
        private void slideTimer_Tick(object sender, EventArgs e)
        {
            // Cycles through three slides, 0 → 1 → 2 → 0. An unselected index of -1 becomes 0.
            int p = UIFlipView.SelectedIndex;
            p++;
            if (p>=3)
            {
                p = 0;
            }
            UIFlipView.SelectedIndex = p;

        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs a redistributable with "-q -i", without a window, and blocks until it exits. The
        /// exit code is not read, so only a failure to start, such as a missing file, throws to
        /// install_VC_Net.
        /// </summary>
        private void install_ev(string name)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = name;
            proc.StartInfo.Arguments = "-q -i";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
        }

        string[] delete_ime_file_list = new string[] {"FB_IME32.dll","FB_IME64.dll"};
        /// <summary>
        /// Moves an existing DLL to the first free name in old_ime_path with a suffix from 0 to 9.
        /// For example, FB_IME32.dll becomes old\FB_IME32.dll0 if that name is free, otherwise
        /// FB_IME32.dll1, and so on. A missing file returns at once. If all ten names exist, the
        /// file stays where it is.
        /// </summary>
        private void delete_ime_file(string filename)
        {
            string oldpath = "";
            string nowpath = string.Format("{0}\\{1}", ime_path, filename);
            if (!File.Exists(nowpath))
            {
                return;
            }
            for(int i = 0;i < 10;i++)
            {
                oldpath = string.Format("{0}\\{1}", old_ime_path, filename + i);
                if (!File.Exists(oldpath))
                {
                    File.Move(nowpath, oldpath);
                    return;
                }
            }
        }
        /// <summary>
        /// regsvr32 with -i -s calls the DLL's install and register entry points silently, so no
        /// dialog stalls WaitForExit. The exit code is not checked.
        /// </summary>
        private void reg_ime(string name)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "regsvr32.exe";
            proc.StartInfo.Arguments = "-i -s " + name;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
        }

        /// <summary>
        /// A missing key is passed over, so each of the four deletes runs even when an earlier
        /// key is already gone; any other error skips the deletes after it.
        /// </summary>
        private void reg_uninstall()
        {
            RegistryKey reg = Registry.LocalMachine;
            string subkey1 = @"SOFTWARE\Microsoft\CTF\TIP\{D2291A80-84D8-4641-9AB2-BDD1472C846B}\LanguageProfile";
            string clsidkey = @"CLSID\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            string clsidkeywowv4 = @"WOW6432Node\CLSID\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            string clsidkeyv8 = @"SOFTWARE\CLASSES\CLSID\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            string clsidkeywowv8 = @"SOFTWARE\CLASSES\WOW6432Node\CLSID\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
             
            // The two views of the CLSID key are reached both through HKEY_CLASSES_ROOT and
            // through HKLM\SOFTWARE\Classes, native and WOW6432Node alike.
            RegistryKey clsidreg = Registry.ClassesRoot;
            try {
                clsidreg.DeleteSubKeyTree(clsidkey, false);
                clsidreg.DeleteSubKeyTree(clsidkeywowv4, false);
                reg.DeleteSubKeyTree(clsidkeyv8, false);
                reg.DeleteSubKeyTree(clsidkeywowv8, false);
            }
            catch
            {

            }
            
             
            // This runs outside the try, so an exception here leaves Uninstall and fails the
            // awaiting step.
            DeleteRegist(reg, subkey1);
            
            clsidreg.Close();
            reg.Close();
        }

        /// <summary>
        /// Walks subkey → child → grandchild. If any string value of a grandchild contains FB_IME
        /// or SAMPLEIME, ignoring case, that grandchild's tree is deleted. For example, a value
        /// ending in "\fb_ime64.dll" matches after ToUpper. A missing subkey returns without
        /// changes.
        /// </summary>
        public void DeleteRegist(RegistryKey root, string subkey)
        {
            RegistryKey rootkey = root.OpenSubKey(subkey, true);
            if (rootkey == null)
            {
                return;
            }
            foreach (var key in rootkey.GetSubKeyNames())
            {
                
                RegistryKey subreg = rootkey.OpenSubKey(key, true);
                bool isComplete = false;
                foreach (var sub in subreg.GetSubKeyNames())
                {
                    RegistryKey subk2 = subreg.OpenSubKey(sub);
                    foreach (var subid in subk2.GetValueNames())
                    {
                        string guid_name = subk2.GetValue(subid) as string;
                        if (guid_name != null)
                        {
                            guid_name = guid_name.ToUpper();
                            if (guid_name.Contains("FB_IME") || guid_name.Contains("SAMPLEIME"))
                            {
                                // The delete goes through subreg, which was opened writable; subk2
                                // was opened read-only.
                                subreg.DeleteSubKeyTree(sub);
                                isComplete = true;
                                subk2.Close();
                                break;
                            }
                        }
                    }
                    // Only the first matching grandchild of each child is removed; the break skips
                    // the rest of that child.
                    if (isComplete)
                    {
                        subreg.Close();
                        break;
                    }
                    subk2.Close();
                }
                // subreg is closed here only when nothing matched, because the match branch
                // already closed it.
                if (!isComplete)
                {
                    subreg.Close();
                }
            }
            rootkey.Close();
        }


        string m;

        public string msg
        {
            get { return m; }
            set { m = value; Notify("msg"); }
        }
        public string PrograssString { get; set; }
        int np;
        /// <summary>
        /// The setter also rebuilds PrograssString and notifies both properties, so 45 shows as "45
        /// %".
        /// </summary>
        public int nprograss {
            get { return np; }
            set { np = value; Notify("nprograss");
                PrograssString = string.Format("{0} %", nprograss);
                Notify("PrograssString");
            }
        }
        Boolean isNormalClose = false;
        /// <summary>
        /// A failure pushes progress straight to 100 so the bar finishes. installmain reads the
        /// backing field directly.
        /// </summary>
        Boolean isSuccessInstall {
            get { return issuccessInstall; }
            set { issuccessInstall = value;
                if (!value)
                {
                    nprograss = 100; 
                }
            }
        }


        /// <summary>
        /// The Run value starts selvavia.exe at logon. The Uninstall subkey feeds the installed
        /// programs list.
        /// </summary>
        private void reg_app()
        {
            // CreateSubKey opens the key if it already exists, so a reinstall overwrites these
            // values. The Run value starts selvavia.exe at logon.
            RegistryKey reg = Registry.LocalMachine;
            string path = @"c:\Program Files\SelvaVia\selvavia.exe";
            RegistryKey run = reg.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            run.SetValue(AppName, path);
            RegistryKey uninstall = reg.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true);
            RegistryKey addremove = uninstall.CreateSubKey(AppName);
            addremove.SetValue("DisplayIcon", @"c:\Program Files\SelvaVia\logo.ico");
            addremove.SetValue("DisplayName", @"梵语巴利语输入法");
            addremove.SetValue("DisplayVersion",new Version(2,0,0,0));
            addremove.SetValue("Publisher", @"示例软件有限公司");
            addremove.SetValue("InstallLocation", app_path);
            addremove.SetValue("InstallSource", app_path);
            addremove.SetValue("UninstallString", @"c:\Program Files\SelvaVia\uninstall.exe");
            addremove.Close();
            uninstall.Close();
            run.Close();
            reg.Close();
        }

        private async Task installmain()
        {

            // Every installed layout whose culture name contains "en" is made current in turn, so
            // the last match in the list wins.
            foreach (System.Windows.Forms.InputLanguage input in System.Windows.Forms.InputLanguage.InstalledInputLanguages)
            {
                if (input.Culture.ToString().Contains("en"))
                {
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = input;
                }
            }

            await UninstallAsync();
            if (!issuccessInstall)
            {
                return;
            }

            await copy_file_Async();
            if (!issuccessInstall)
            {
                return;
            }

            // When GUIInstallGrid is hidden, the redistributables are skipped, but the same 35
            // points are still added so the total still reaches 100.
            if(GUIInstallGrid.Visibility != Visibility.Hidden)
            {
                await install_VC_NetAsync();
                if (!issuccessInstall)
                {
                    return;
                }
            }
            else
            {
                nprograss += 35;
            }

            await reg_async();
            if (!issuccessInstall)
            {
                return;
            }
            // completeAsync adds the final 15 points, bringing progress to 100.
            await completeAsync();

        }

        /// <summary>
        /// Every *Async step follows this pattern. The work runs on a started Task while the UI
        /// stays responsive. An exception thrown inside it is rethrown at await t, and the progress
        /// increment runs only after the work finishes.
        /// </summary>
        private async Task install_VC_NetAsync()
        {
            Task t = new Task(install_VC_Net);
            t.Start();
            await Task.Delay(100);
            await t;
            nprograss += 35;
        }

        private async Task UninstallAsync()
        {
            Task t = new Task(Uninstall);
            t.Start();
            await Task.Delay(100);
            await t;

            nprograss += 10;
        }
        private async Task reg_async()
        {
            Task t = new Task(reg_selvavia);
            t.Start();
            await Task.Delay(100);
            await t;

            nprograss += 10;
        }
        private async Task copy_file_Async()
        {
            Task t = new Task(copy_file);
            t.Start();
            await Task.Delay(100);
            await t;

            nprograss += 30;
        }

        private async Task completeAsync()
        {
            Task t = new Task(complete);
            t.Start();
            await Task.Delay(100);
            await t;

            nprograss += 15;
        }
        private void install_VC_Net()
        { 
            try
            {
                // Any exception marks the install failed with the missing-folder message. It is
                // also shown in a message box, unless its text contains the localized "file not
                // found" wording.
                install_ev(vc_32);
                if (is64BitSystem)
                {
                    install_ev(vc_64);
                }
            }
            catch (Exception e)
            {
                isSuccessInstall = false;
                error_msg = "The file [vcRedistD14] is missing.";
                if (!e.Message.Contains("未能找到文件"))
                {
                    MessageBox.Show(e.Message);
                }
            }

        }

        string[] helplink = new string[] {
            @"http://help.example/cn/software_download/function_brief/13",
            @"http://help.example/tw/software_download/function_brief/13",
            @"http://help.example/en/software_download/function_brief/13",
            @"http://help.example/bo/software_download/function_brief/13" };

        /// <summary>
        /// Registry cleanup runs before the running copies are killed. A missing c:\selvavia is
        /// ignored.
        /// </summary>
        private void Uninstall()
        {
            reg_uninstall();

            // Running instances are killed so their files can be overwritten by the copy.
            foreach (Process proc in Process.GetProcessesByName(AppName))
            {
                proc.Kill();
            }
            foreach (Process proc in Process.GetProcessesByName("DecompressSelvaVia"))
            {
                proc.Kill();
            }
            try
            {
                // This deletes a separate c:\selvavia folder, not app_path.
                Directory.Delete(@"c:\selvavia", true);
            }
            catch
            {

            }
        }

        private void reg_selvavia()
        {
            reg_ime(ime32);
            if (is64BitSystem)
            {
                reg_ime(ime64);
            }

            reg_app();
           
        }

        private void copy_file()
        {
            try
            {
                // Emptying old_ime_path first frees the ten suffix names that delete_ime_file
                // needs. Errors here are ignored, and createFolder recreates the folder.
                Directory.Delete(old_ime_path, true);
            }
            catch
            {

            }
            createFolder();
            // The source is a folder named SelvaVia beside the installer executable.
            string tmppath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppName);

            try
            {
                foreach (var l in delete_ime_file_list)
                {
                    delete_ime_file(l);
                }
            }
            catch (Exception)
            {

            }

            try
            {
                // With overwrite set to true, the source folder is merged into app_path and
                // same-named files are replaced. A missing source folder fails the install but
                // shows no message box, because of the "not found" text checks below.
                FileSystem.CopyDirectory(tmppath, app_path, true);
            }
            catch(Exception e) {
                if(!e.Message.Contains("未能找到文件") && !e.Message.Contains("Could not find"))
                {
                    MessageBox.Show(e.Message);
                }
                isSuccessInstall = false;
                error_msg = @"输入法文件正在使用中，请重启或注销后再试.";
            }
        }

        private void createFolder()
        {
            // CreateDirectory also creates missing parents, so app_path comes into being here on a
            // first install.
            if (!Directory.Exists(ime_path))
            {
                Directory.CreateDirectory(ime_path);
            }
            if (!Directory.Exists(old_ime_path))
            {
                Directory.CreateDirectory(old_ime_path);
            }
        }

        void complete()
        {

        }

        private void FlipView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Restarting on every selection change, including a manual flip, gives the new slide a
            // full 3.5 s.
            slideTimer.Stop();
            slideTimer.Start();
        }

        private void installButton_Click(object sender, RoutedEventArgs e)
        {
            Storyboard st = this.FindResource("ExitAnimation") as Storyboard;
            st.Begin();
                 
        }
        /// <summary>
        /// Runs the whole install after the exit animation, then waits 2 s, launches selvavia.exe
        /// and closes the window.
        /// </summary>
        private async void Storyboard_Completed(object sender, EventArgs e)
        {
            await installmain();

            isNormalClose = true;
            if (isSuccessInstall)
            {
                await Task.Delay(2000);
                try
                {
                   
                    string path = @"c:\Program Files\SelvaVia\selvavia.exe";
                    if (File.Exists(path))
                    {
                        Process.Start(path);
                    }
                }
                catch
                {

                }
                
                Close();
            }
            else
            {
                // Unlike BeginInstall, failure here sets only the bound msg text, with no message
                // box, and the window stays open.
                msg = "Failed To Install." + error_msg;

                isNormalClose = false;
            }


        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property so bindings reread it. Nothing happens
        /// when there are no subscribers.
        /// </summary>
        protected void Notify(string PropName)
        {
            if(this.PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(PropName));
            }
        }

        private void w1_Closing(object sender, CancelEventArgs e)
        {

        }

        private void closebutton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

}
