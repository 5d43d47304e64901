/*
 * Uninstalls an input method and its host program from Windows. It removes the IME's CLSID and
 * text-service language-profile registry keys, the program's uninstall and autostart entries, its
 * running processes and its install folder. Either uninstall button awaits uninstallmain, which
 * ends the processes and then runs the registry and file work as tasks one after the other, adding
 * to nprograss and setting msg for the window's bindings. deletefile and the click handlers share
 * isNormalClose to choose between closing and a restart message. On success is_click_uninstall is
 * set, so closing the window starts a delayed shell that removes the remaining folder.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace UnInstallBrivonorInput
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Install folder that deletefile removes and then scans for leftovers; Window_Closing
        /// repeats the same path as a literal in its shell command.
        /// </summary>
        private const string app_path = @"c:\Program Files\SelvaVia";
        private const string ime_path = @"c:\Program Files\SelvaVia\IME";
        private const string old_ime_path = @"c:\Program Files\SelvaVia\IME\old";
        private const string AppName = "SelvaVia";

        string vc_64 = "vcRedistD14\\VC_redist.x64.exe";
        string vc_32 = "vcRedistD14\\VC_redist.x86.exe";
        string ime32 = "\"c:\\Program Files\\SelvaVia\\IME\\FB_IME32.dll\"";
        string ime64 = "\"c:\\Program Files\\SelvaVia\\IME\\FB_IME64.dll\"";

        /// <summary>
        /// Backing field for msg; write it only through the msg setter, so the bound status text is
        /// told of the change.
        /// </summary>
        private string m;
        /// <summary>
        /// Set only after a successful uninstall; Window_Closing reads it to decide whether to
        /// start the delayed folder removal.
        /// </summary>
        private bool is_click_uninstall = false;
        public MainWindow()
        {
            InitializeComponent();


            // Makes the window its own binding source, so bindings to msg and nprograss receive
            // the Notify calls raised by their setters.
            this.DataContext = this;
        }

        public string msg
        {
            get { return m; }
            set
            {
                m = value;
                this.Notify("msg");
            }
        }

        /// <summary>
        /// Removes the IME's CLSID keys from ClassesRoot and from HKLM SOFTWARE\CLASSES, in both
        /// the native and WOW6432Node views, then strips its language profiles through
        /// DeleteRegist. It runs on the calling thread, which for uninstallmain is the UI thread.
        /// </summary>
        private void reg_uninstall()
        {
            RegistryKey hklm = Registry.LocalMachine;

            var l_reg = "SOFTWARE\\Microsoft\\CTF\\TIP\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}\\LanguageProfile";
            var c_reg = "CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            var c_reg6 = "WOW6432Node\\CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            var m_reg = "SOFTWARE\\CLASSES\\CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            var m_reg6 = "SOFTWARE\\CLASSES\\WOW6432Node\\CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";

            //清理输入法注册表信息
            RegistryKey root = Registry.ClassesRoot;


            // A missing key is passed over, so each deletion runs even when an earlier key is
            // already gone; any other error still skips the rest of the block.
            try
            {

                root.DeleteSubKeyTree(c_reg, false);
                root.DeleteSubKeyTree(c_reg6, false);

                hklm.DeleteSubKeyTree(m_reg, false);
                hklm.DeleteSubKeyTree(m_reg6, false);
            }
            catch
            {

            }
            // Called outside the try, so an exception from DeleteRegist is not swallowed here and
            // reaches the caller.
            DeleteRegist(hklm, l_reg);

            root.Close();
            hklm.Close();
        }

        /// <summary>
        /// Does the registry cleanup and process shutdown of uninstallmain, without deleting files
        /// or changing the progress value.
        /// </summary>
        private void Uninstall()
        {
            this.reg_uninstall();
            foreach (Process pro in Process.GetProcessesByName(AppName))
            {
                pro.Kill();
            }

        }

        /// <summary>
        /// Shared result flag: it starts true, deletefile sets it from its leftover-file check, and
        /// the click handlers set it false on any exception before reading it.
        /// </summary>
        private bool isNormalClose = true;
        /// <summary>
        /// Processes named AppName are ended before the folder is deleted, because a running
        /// program can keep its files open. The IME keys are removed here and again by
        /// delete_ime_reg_info inside the registry task; on the second pass DeleteSubKeyTree with
        /// false passes over keys that are already gone.
        /// </summary>
        private async Task uninstallmain()
        {
            this.reg_uninstall();
            foreach (Process pro in Process.GetProcessesByName(AppName))
            {
                pro.Kill();
            }

            await delete_regedit_info_async();
            await delete_file_async();
        }


        private async Task delete_regedit_info_async()
        {
            msg = "delete reg info";

            // The task is created cold and then started, so delete_regedit_info runs apart from
            // the UI thread; awaiting it rethrows any exception it raised into uninstallmain.
            Task task = new Task(delete_regedit_info);


            task.Start();

            await Task.Delay(100);
            await task;


            // The two progress steps add up to 100 from np's initial 0: 70 after the registry
            // cleanup and 30 after the file deletion.
            nprograss += 70;
        }

        private async Task delete_file_async()
        {
            msg = "Deleting file";
            Task task = new Task(deletefile);
            task.Start();

            await Task.Delay(100);
            await task;
            nprograss += 30;

        }


        void delete_regedit_info()
        {
            // Registry work for the task: the IME registration first, then the program's uninstall
            // and autostart entries.
            delete_ime_reg_info();
            delete_app_reg_info();
        }


        void delete_ime_reg_info()
        {
            RegistryKey hklm = Registry.LocalMachine;

            var l_reg = "SOFTWARE\\Microsoft\\CTF\\TIP\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}\\LanguageProfile";
            var c_reg = "CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            var c_reg6 = "WOW6432Node\\CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            var m_reg = "SOFTWARE\\CLASSES\\CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";
            var m_reg6 = "SOFTWARE\\CLASSES\\WOW6432Node\\CLSID\\{D2291A80-84D8-4641-9AB2-BDD1472C846B}";

            //清理输入法注册表信息
            RegistryKey root = Registry.ClassesRoot;


            try
            {

                root.DeleteSubKeyTree(c_reg, false);
                root.DeleteSubKeyTree(c_reg6, false);

                hklm.DeleteSubKeyTree(m_reg, false);
                hklm.DeleteSubKeyTree(m_reg6, false);
            }
            catch
            {

            }
            DeleteRegist(hklm, l_reg);


            root.Close();
            hklm.Close();

        }


        /// <summary>
        /// Walks three levels below subkey: each language key, its profile keys, and their values.
        /// Under each language key it deletes the tree of the first profile that has a string value
        /// mentioning the IME DLL. Values are upper-cased before Contains, so a path ending in
        /// fb_ime64.dll matches FB_IME. If subkey is missing, nothing changes; non-string values
        /// become null through the as cast and are skipped.
        /// </summary>
        public void DeleteRegist(RegistryKey root, string subkey)
        {
            RegistryKey key = root.OpenSubKey(subkey, true);
            if (key == null)//如果该项不存在的话，则返回
            {
                return;
            }

            //获取该项下面的所有子项的名称的序列，并遍历
            foreach (string item in key.GetSubKeyNames())
            {
                RegistryKey subkey1 = key.OpenSubKey(item, true);

                bool isdel = false;

                foreach (string item1 in subkey1.GetSubKeyNames())
                {
                    RegistryKey subkey2 = subkey1.OpenSubKey(item1);

                    foreach (string item2 in subkey2.GetValueNames())
                    {
                        string v = subkey2.GetValue(item2) as string;
                        if (v != null)
                        {
                            v = v.ToUpper();
                            if (v.Contains("FB_IME") || v.Contains("SAMPLEIME"))
                            {
                                // subkey1 was opened writable, so it can delete its own child
                                // here.
                                subkey1.DeleteSubKeyTree(item1);
                                isdel = true;
                                subkey2.Close();
                                break;
                            }
                        }
                    }
                    // After a match the profile loop stops as well, so at most one profile is
                    // removed per language key; the outer loop still goes on to the next language
                    // key. subkey1 is closed on exactly one of these two paths.
                    if (isdel)
                    {
                        subkey1.Close();
                        break;
                    }
                    subkey2.Close();


                }
                if (!isdel)
                {
                    subkey1.Close();
                }



            }

            //关闭KEY 
            key.Close();

        }



        /// <summary>
        /// Removes the Uninstall entry and the Run autostart value named AppName, in both the
        /// native and WOW6432Node views. Each removal has its own try, so a failure in one place
        /// does not stop the others. A null from OpenSubKey, DeleteSubKey on a missing key and
        /// DeleteValue on a missing value all throw and are swallowed.
        /// </summary>
        void delete_app_reg_info()
        {
            RegistryKey hklm = Registry.LocalMachine;

            try
            {
                using (RegistryKey key = hklm.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true
                    ))
                {
                    key.DeleteSubKey(AppName);
                }
            }
            catch
            {

            }


            try
            {
                using (RegistryKey key = hklm.OpenSubKey(
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                    true
                    ))
                {
                    key.DeleteSubKey(AppName);
                }
            }
            catch
            {

            }


            try
            {
                using (RegistryKey key = hklm.OpenSubKey(
                    @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Run",
                    true
                    ))
                {
                    key.DeleteValue(AppName);
                }

            }
            catch
            {

            }


            try
            {

                using (RegistryKey key = hklm.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Run", true
                    ))
                {
                    key.DeleteValue(AppName);
                }
            }
            catch
            {

            }
            hklm.Close();

        }


        /// <summary>
        /// Runs inside a task; the click handler reads the flag it sets only after awaiting that
        /// task. The leftover check passes when every remaining file equals this process's
        /// executable, compared without regard to case. If only that executable remains,
        /// isNormalClose becomes true; if a DLL also remains, it becomes false.
        /// </summary>
        void deletefile()
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(app_path);
                dirInfo.Delete(true);

            }
            catch (Exception)
            {
                // 本程序（uninstall.exe）运行中删不掉，只剩它时仍算完成，退出后由 Window_Closing 删除文件夹；
                // 还有别的文件删不掉时显示重启的提示
                isNormalClose = Directory.GetFiles(app_path, "*", SearchOption.AllDirectories).All(f => f.Equals(Process.GetCurrentProcess().MainModule.FileName, StringComparison.OrdinalIgnoreCase));
            }


        }

        /// <summary>
        /// Uninstall started from the install_pre_Grid screen. Any exception from uninstallmain is
        /// shown in a message box and counts as an unfinished uninstall. On success it waits 3
        /// seconds so the completion text stays visible; Close then raises Window_Closing with
        /// is_click_uninstall already set.
        /// </summary>
        private async void installButton_Click(object sender, RoutedEventArgs e)
        {
            install_pre_Grid.Visibility = Visibility.Hidden;//初始化卸载界面
            try
            {
                await uninstallmain();


            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
                isNormalClose = false;
            }
            if (isNormalClose)
            {
                is_click_uninstall = true;
                msg = "uninstall complete.";

                await Task.Delay(3000);

                this.Close();
            }
            else
            {
                msg = "The IME file is using now, restart your pc to continue uninstall.";
            }
        }




        private int np;
        public int nprograss
        {
            get { return np; }
            set
            {
                np = value;
                this.Notify("nprograss");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;//如果一个类实现了INotifyPropertyChanged接口，那么他就必须具有PropertyChanged事件
        /// <summary>
        /// Raises PropertyChanged with the given name; when nothing has subscribed yet the event is
        /// null and no event is raised.
        /// </summary>
        protected void Notify(string PropName)
        {
            if (this.PropertyChanged != null)
            {
                //property changed 触发事件
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(PropName));
            }
        }

        /// <summary>
        /// Lets the window be dragged by pressing the left button anywhere on it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Closing without uninstalling leaves is_click_uninstall false, so Window_Closing starts
        /// no folder removal.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (is_click_uninstall)
            {
                // Starts a hidden shell that pings the local host twice as a pause of about a
                // second, then removes the program folder. It runs only when is_click_uninstall
                // is set, and the pause gives this process time to exit so its own files can be
                // removed. The shell starts outside the program folder, which it could not remove
                // while it is the shell's current folder.
                ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/C ping 127.0.0.1 -n 2 > Nul & rmdir /q /s \"c:\\Program Files\\SelvaVia\"");
                startInfo.WorkingDirectory = Path.GetTempPath();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;

                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Same flow as installButton_Click, started from the uninstallGrid screen; here an
        /// exception is not shown and leads straight to the restart message, and the completion
        /// text is in Chinese.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            uninstallGrid.Visibility = Visibility.Visible;
            uninstallbutton.Visibility = Visibility.Hidden;

            try
            {
                await uninstallmain();


            }
            catch (Exception)
            {
                isNormalClose = false;
            }
            if (isNormalClose)
            {

                is_click_uninstall = true;
                msg = "卸载完成";

                await Task.Delay(3000);

                this.Close();
            }
            else
            {
                msg = "The IME file is using now, restart your pc to continue uninstall.";
            }
        }
    }
}
