/*
 * Runs the program as one instance, loads settings and creates the IME server in the constructor,
 * then finishes setup in the background: the dictionary folder, thesaurus, dictionary, the roman
 * variant table and an update check. Shared objects such as settings, server, dictionary, windows
 * and view models are exposed as static members of App. Settings and the server exist once the
 * constructor returns, but cwd, thesaurus, dict and roman_dict are assigned only when the
 * background work reaches them. Helpers find, show, hide and set owners for windows by their Name,
 * and show OK or OK/Cancel message boxes.
 */
using Microsoft.Shell;
using RisCaptureLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;

namespace SelvaVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Key passed to SingleInstance; a second launch with the same key fails
        /// InitializeAsFirstInstance and exits without starting the app.
        /// </summary>
        private const string Unique = "selvavia_runtime_unique_identifier_by_devteam_2016";

        #region 字段

        private const String old_ime_path = @"c:\Program Files\SelvaVia\IME\old";

        /// <summary>
        /// Each non-blank line starts with a base character, followed by its variants separated by
        /// spaces or tabs; initIast turns each line into one roman_dict entry.
        /// </summary>
        public const string roman =
            @"
a ā á ǎ à â ā́ ã å ä æ
b ḇ
c ç
d ḍ ḏ
e ē é ě è ê
g ġ ḡ
h ḥ h̲ h̤
i ī í ǐ ì î ī́ 
j ɉ
k k̲
l ḷ ḹ ḻ
m ṃ ṁ ḿ m̐
n ṅ ñ ṇ ṉ
o ō ó ǒ ò ô ŏ
r ṛ r̥ ṝ r̥̄ ṙ ṟ
s ś ṣ s̤ ß
t ṭ t̤
u ū ú ǔ ù û
v ü ǖ ǘ ǚ ǜ
y ẏ
A Ā Á Ǎ À Â Ā́ Ã Å Ä Æ
B Ḇ
C Ç
D Ḍ Ḏ
E Ē É Ě È Ê
G Ġ Ḡ
H Ḥ H̲ H̤
I Ī Í Ǐ Ì Î Ī́ 
J Ɉ
K K̲
L Ḷ Ḹ Ḻ
M Ṃ Ṁ Ḿ M̐
N Ṅ Ñ Ṇ Ṉ
O Ō Ó Ǒ Ò Ô Ŏ
R Ṛ R̥ Ṝ R̥̄ Ṙ Ṟ
S Ś Ṣ S̤
T Ṭ T̤
U Ū Ú Ǔ Ù Û
V Ü Ǖ Ǘ Ǚ Ǜ
Y Ẏ
! ¡
@ © ® ™
$ ¥ € $ ¢ £ ₩
% ‰
& § 
* ※
0 ˚
-	- – — •
+ ± † ‡
= ≈ ≠
| ‖ ¶ ¦
< ≤
\ ् ॓ √
> ≥
？ ¿
";

        #endregion 字段

        #region 属性

        /// <summary>
        /// Assembly version of the running executable; auto_update compares it with the server's
        /// latest version.
        /// </summary>
        public static System.Version version
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public static void Update()
        {
        }

        public static string update_url
        {
            get;
            set;
        }

        public static readonly string DictsSettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"SelvaVia\DictSettings");
        /// <summary>
        /// Ends with a backslash, so it names a folder under the user's Documents directory.
        /// </summary>
        public static readonly string DictsDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"SelvaVia\dict\");
        public static void CreateDictFolder()
        {
            if (!System.IO.Directory.Exists(DictsDataPath))
            {
                System.IO.Directory.CreateDirectory(DictsDataPath);
            }
        }
        public static bool IsDev = false;
        #endregion 属性

        #region 程序入口点

        /// <summary>
        /// WPF requires the main thread to be STA.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main()
        {
            // Only the first instance creates and runs App; Cleanup runs after Run returns, when
            // the application shuts down.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();

                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        #endregion 程序入口点

        #region 构造函数

        /// <summary>
        /// Ignores the arguments it is given and always reports true.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            return true;
        }

        public static FBIMEServer FBSV { get; set; }
        public static SC_Chat SC_Log { get; set; }
        public static Dict dict { get; set; }
        public static MainWindow mw { get; set; }
        public static DicViewWindow dw { get; set; }
        public static CandidateListWindow cw { get; set; }
        public static CandidateWindowViewModel cwd { get; set; }
        public static Thesaurus thesaurus { get; set; }

        public static HttpService hs = new HttpService();
        public static ThesaurusPresenter thesaurusPresenter = new ThesaurusPresenter();
        public static AppSettings settings { get; set; }
        public static readonly ScreenCaputre screenCaputre = new ScreenCaputre();
        public static Size? lastSize { get; set; }

        /// <summary>
        /// Returns true only when the user presses OK; closing the box or pressing Cancel returns
        /// false.
        /// </summary>
        public static bool BeforeImportantOP(string title)
        {
            var msgbox_result = MessageBox.Show(title, "提示", MessageBoxButton.OKCancel);
            if (msgbox_result == MessageBoxResult.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static void ShowMsg(string msg)
        {
            MessageBox.Show(msg, "提示", MessageBoxButton.OK);
        }


        private string json { get; set; }
        private void init_settings()
        {
            // Falls back to default AppSettings when Storage returns null, so settings is never
            // null after this.
            settings = Storage.Get<AppSettings>(Storage.FileNameSettings);
            if (settings == null)
            {
                settings = new AppSettings();
            }

            IsDev = settings.IsDev;
        }

        public static void ShowDictWindow()
        {
            // dw may be null or an already closed window, and either makes Show throw; the catch
            // then builds a fresh window and shows that instead.
            try
            {
                dw.Show();
                dw.Activate();
            }
            catch (Exception)
            {
                dw = new DicViewWindow();
                dw.Show();
                dw.Activate();
            }
        }
        private void init_ime_server()
        {
            SC_Log = new SC_Chat();
            FBSV = new FBIMEServer();
        }

        public App()
        {
            // App.xaml 的资源要先载入，设置随后写入的候选字号、字体和语言才不会被它替换
            InitializeComponent();
            init_settings();
            init_ime_server();
            initDataAsync();

        }

        /// <summary>
        /// async void, so the constructor returns before this work ends. Failures in initData are
        /// shown to the user, update failures are swallowed, and sync_cloud_data runs after both
        /// whatever their outcome.
        /// </summary>
        private async void initDataAsync()
        {
            try
            {
                // Task.Run with a Task-returning lambda unwraps it, so this await waits for all of
                // initData, including its inner awaits.
                await Task.Run(
                    () => { return initData(); }
                    );
            }
            catch (Exception err) { ShowMsg(err.Message); }
            try
            {
                await auto_update();
            }
            catch (Exception) { }
            await sync_cloud_data();
        }

        /// <summary>
        /// Returns true only when a new version was downloaded and launched. If the newer installer
        /// is already on disk with the matching version, it is started and false is returned. Every
        /// return sets IsONUpdate back to false.
        /// </summary>
        public static async Task<bool> auto_update()
        {
            settings.IsONUpdate = true;
            settings.UpdateStatus = "正在检查版本状态";
            await Task.Delay(1500);
            var info = await hs.GetLatestVersionInfo();
            if (info == null)
            {
                settings.IsONUpdate = false;
                return false;
            }
            var latest_version = info.version;
            if (version < latest_version)
            {
                // Skips the download when the saved update file already has the latest version.
                if (System.IO.File.Exists(Storage.Update_File) &&
                    GeneralHelper.GetEXEVersion(Storage.Update_File) == latest_version)
                {
                    // 没有启动新版本的文件
                    System.Diagnostics.Process.Start(Storage.Update_File);
                    settings.IsONUpdate = false;
                    return false;
                }
                settings.UpdateStatus = "正在下载文件";
                var success = await hs.DownloadLatestVersion(info.updateAddr);
                if (!success)
                {
                    settings.UpdateStatus = "未知错误，下载失败";
                    settings.IsONUpdate = false;
                    return false;
                }
                // 尝试更新
                try
                {
                    // Any launch failure is ignored and true is still returned, because the
                    // download itself succeeded.
                    Process.Start(Storage.Update_File);
                }
                catch { }
                settings.IsONUpdate = false;
                return true;
            }
            settings.IsONUpdate = false;
            return false;
        }

        public async Task sync_cloud_data()
        {
        }

        /// <summary>
        /// Runs on a thread-pool thread. The order matters: the dictionary folder is created before
        /// dict.initDict, and the thesaurus presenter is initialized before its categories are
        /// fetched.
        /// </summary>
        private async Task initData()
        {
            CreateDictFolder();
            FBResource.GetAllList();
            cwd = new CandidateWindowViewModel();
            thesaurus = new Thesaurus();
            thesaurusPresenter.init();
            initIast();
            dict = new Dict();
            dict.initDict();
            await thesaurusPresenter.GetAllCategories();

            // System thesauri are downloaded only for a logged-in user.
            if (settings.IsUserLogin)
            {
                await thesaurusPresenter.DownloadSysTheas();
            }
            try
            {
                // Removes the old IME folder; errors, such as the folder being missing, are
                // ignored.
                Directory.Delete(old_ime_path, true);
            }
            catch { }
        }
        public static Dictionary<char, List<CandidateItem>> roman_dict { get; set; }
        /// <summary>
        /// Example: the line "b ḇ" gives roman_dict['b'] = [b (Index 0), ḇ (Index 1)], so the base
        /// character is always the first candidate. Splitting on both \r and \n leaves empty pieces
        /// for CRLF line ends, and the whitespace check skips them. A line whose first character
        /// repeats an earlier key replaces that list.
        /// </summary>
        private void initIast()
        {
            roman_dict = new Dictionary<char, List<CandidateItem>>();
            var datas = roman.Split(new char[] { '\n', '\r' });
            foreach (var item in datas)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    var ci_lists = new List<CandidateItem>();
                    // The key is the line's first char, so a base that needs more than one UTF-16
                    // unit would be split.
                    roman_dict[item[0]] = ci_lists;
                    int index = 0;
                    foreach (var ci_str in item.Split(new char[] { ' ', '\t' }))
                    {
                        if (!string.IsNullOrWhiteSpace(ci_str))
                        {
                            var ci = new CandidateItem();
                            ci.Content = ci_str;
                            ci.SetOnContentMode();
                            ci.Index = index;
                            ci_lists.Add(ci);
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// s must be non-empty and initIast must have run. Returns the shared list stored for the
        /// first character, or null when there is none. Example: "ab" looks up 'a'.
        /// </summary>
        public static List<CandidateItem> get_iast_extend_list(string s)
        {
            var f = s[0];
            List<CandidateItem> result = null;
            if (roman_dict.ContainsKey(f))
            {
                result = roman_dict[f];
            }
            return result;
        }

        private void init_service_and_window()
        {
        }

        private void init_window()
        {
            cw = new CandidateListWindow();
        }

        public static void CreateFolder(string st)
        {
            if (!Directory.Exists(st))
            {
                Directory.CreateDirectory(st);
            }
        }

        /// <summary>
        /// Matches on Window.Name and returns the first hit, or null.
        /// </summary>
        public static Window FindWindow(string winName)
        {
            foreach (System.Windows.Window w in App.Current.Windows)
            {
                if (w.Name == winName)
                {
                    return w;
                }
            }
            return null;
        }

        //新建窗口签订设置窗口为owner
        public static void SetOwnerWinToSettings(Window w)
        {
            var settingWin = FindWindow("SettingsWindow");
            if (settingWin != null)
            {
                w.Owner = settingWin;
            }
        }
        public static bool ShowWindow(string winName)
        {
            foreach (System.Windows.Window w in App.Current.Windows)
            {
                if (w.Name == winName)
                {
                    // Restores a minimized window before showing it and bringing it to the front;
                    // only the first match is shown.
                    w.WindowState = WindowState.Normal;
                    w.Show();
                    w.Activate();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike ShowWindow, this hides every window with the given name.
        /// </summary>
        public static void HideWindow(string winName)
        {
            foreach (System.Windows.Window w in App.Current.Windows)
            {
                if (w.Name == winName)
                {
                    w.Hide();
                }
            }
        }

        #endregion 构造函数

        private void Application_Deactivated(object sender, EventArgs e)
        {
        }
    }
}
