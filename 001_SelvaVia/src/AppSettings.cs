/*
 * Stores the user's settings and also serves as a bindable view model. Each setter stores a value
 * and raises change notifications for itself and for the display properties derived from it. Some
 * setters also pass the change on to App.FBSV, App.mw, App.hs or the WPF application resources.
 * Only members marked JsonProperty are serialized, so visibilities, widths and labels are
 * recomputed from the stored values. Some settings are linked: TransType and IsMixdInput keep the
 * mixed-input flag in step, IsUserWannaShowMainWindow gates IsShowMainWindow, and
 * CandidateFontSize sets CandidateWindowHeight.
 */
using MahApps.Metro;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace SelvaVia
{
    /// <summary>
    /// With opt-in serialization, Json.NET writes only the members marked JsonProperty, including
    /// the private user property.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AppSettings : ViewModel
    {
        int inputtype;
        int transtype;
        [JsonProperty]
        public int InputType
        {
            get { return inputtype; }
            // The setter notifies the four properties derived from the input type, then forwards
            // the value to App.FBSV if it exists; before that, the change stays local.
            set
            {
                inputtype = value;
                Notify("InputType");
                Notify("IsTransUIEnable");
                Notify("InputTypeButtonContent");
                Notify("InputModeToggleButton");
                Notify("IsInputRoman");
                if (App.FBSV!=null)
                App.FBSV.ChangeClientInputType(value);
            }
        }
        [JsonProperty]
        public int TransType
        {
            get
            {
                return transtype;
            }
            // Value 3 is the mixed mode and turns the mixed-input field on; any other value turns
            // it off. The field is written directly so that the IsMixdInput setter, which sets
            // TransType in turn, is not re-entered. TransTypeButtonContent indexes a four-entry
            // label list, so values run from 0 to 3.
            set
            {
                if (value == 3)
                {
                    ismixdInput = true;
                }
                else
                {
                    ismixdInput = false;
                }
                transtype = value;
                Notify("TransType");
                Notify("IsTransUIEnable");
                Notify("TransTypeButtonContent");
                if (App.FBSV != null)
                    App.FBSV.ChangeClientTransferType(value);
            }
        }
        /// <summary>
        /// Any value other than 0 switches to 0, and 0 switches to 1. The change goes through the
        /// property so that the notifications and the App.FBSV update run.
        /// </summary>
        public void SwitchInputType()
        {
            if (inputtype == 0)
            {
                InputType = 1;
            }
            else
            {
                InputType = 0;
            }
        }
        Visibility bool_to_visi(bool b)
        {
            if (b) return Visibility.Visible;
            else return Visibility.Collapsed;
        }
        /// <summary>
        /// Each Show* setter also notifies the matching *IconVisibility property, because those
        /// properties have no storage and are computed from the flag as Visible or Collapsed.
        /// </summary>
        [JsonProperty]
        public bool ShowDict { get { return showDict; } set { showDict = value; Notify("ShowDict"); Notify("DictIconVisibility");
            } }
        [JsonProperty]
        public bool ShowCutScreen { get { return showCutScreen; } set { showCutScreen = value; Notify("ShowCutScreen"); Notify("CutScreenIconVisibility"); } }
        [JsonProperty]
        public bool ShowEmoji
        {
            get
            { return showEmoji; }
            set
            {
                showEmoji = value;
                Notify("ShowEmoji");
                Notify("EmojiIconVisibility");
            }
        }
        [JsonProperty]
        public bool ShowUser { get { return showUser; } set { showUser = value; Notify("ShowUser"); Notify("UserIconVisibility"); } }
        [JsonProperty]
        public bool ShowKeyBoard { get { return showKeyBoard; } set { showKeyBoard = value; Notify("ShowKeyBoard"); Notify("KeyBoardIconVisibility"); } }
        [JsonProperty]
        public bool ShowSettings
        {
            get
            { return showSettings; }
            set
            {
                showSettings = value;
                Notify("SettingsIconVisibility");
                Notify("ShowSettings");
            }
        }
        public Visibility KeyBoardIconVisibility
        {
            get
            {
                return bool_to_visi(ShowKeyBoard);
            }
        }
        public Visibility DictIconVisibility
        {
            get
            {
                return bool_to_visi(ShowDict);
            }
        }
        public Visibility CutScreenIconVisibility
        {
            get
            {
                return bool_to_visi(ShowCutScreen);
            }
        }
        public Visibility EmojiIconVisibility
        {
            get 
            {
                return bool_to_visi(ShowEmoji);
            }
        }
        public Visibility UserIconVisibility
        {
            get
            {
                return bool_to_visi(ShowUser);
            }
        }
        public Visibility SettingsIconVisibility
        {
            get
            {
                return bool_to_visi(ShowSettings);
            }
        }
        private int bool_to_int(bool b)
        {
            if (b) return 1; else return 0;
        }
        int current_visi_icon_count
        {
            get {
                return 
                    bool_to_int(ShowDict) +
                    bool_to_int(ShowCutScreen) +
                    bool_to_int(ShowEmoji) +
                    bool_to_int(ShowUser) +
                    bool_to_int(ShowSettings) +
                    bool_to_int(ShowKeyBoard);
            }
        }
        const int base_width = 160;
        const int single_model_width = 40;
        /// <summary>
        /// The width grows by 40 for each visible icon on top of a 160 base, so three visible icons
        /// give 40 × 3 + 160 = 280. The setter discards its value.
        /// </summary>
        public int IconWinWidth
        {
            get
            {
                return SelvaVia.AppSettings.single_model_width* current_visi_icon_count+SelvaVia.AppSettings.base_width;
            }
            set
            {
            }
        }
        [JsonProperty]
        public bool IsSysTheasExists { get; set; }
        /// <summary>
        /// The login record is stored under this private property, and CurrentUser is the public,
        /// notifying accessor for the same value.
        /// </summary>
        [JsonProperty]
        UserInfo.UserInfo user { get; set; }
        public UserInfo.UserInfo CurrentUser
        {
            get
            {
                return user;
            }
            // Null means logged out. IsUserLogin, UserLoginOrOutString and UserDisplayName all
            // derive from this value, so each is notified, and the App.hs header is refreshed when
            // it exists.
            set
            {
                user = value;
                Notify("CurrentUser");
                Notify("UserLoginOrOutString");
                Notify("UserDisplayName");
                Notify("IsUserLogin");
                if (App.hs!=null)
                    App.hs.updateHeader();
            }
        }
        /// <summary>
        /// Replaces the application's first merged resource dictionary: LanguageIndex 0 selects
        /// CHS.xaml and any other value selects CHT.xaml. If the assignment throws, as it does when
        /// there are no merged dictionaries, the error is swallowed and the old resources stay.
        /// </summary>
        public void ChangeLanguageResource()
        {
            ResourceDictionary ResourceDictionary = new ResourceDictionary();
            if (LanguageIndex==0)
            {
                ResourceDictionary.Source = new Uri("languages\\CHS.xaml", UriKind.Relative);
            }
            else
            {
                ResourceDictionary.Source = new Uri("languages\\CHT.xaml", UriKind.Relative);
            }
            try
            {
                Application.Current.Resources.MergedDictionaries[0]= ResourceDictionary;
            }
            catch
            {

            }
        }
        /// <summary>
        /// The fallback order is a fixed placeholder when there is no user, then a non-blank name,
        /// then a non-blank mobile, and finally email as stored, which may itself be blank or null.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                if (CurrentUser == null)
                    return "未登录";
                if (!string.IsNullOrWhiteSpace(CurrentUser.name))
                    return CurrentUser.name;
                if (!string.IsNullOrWhiteSpace(CurrentUser.mobile))
                    return CurrentUser.mobile;
                return CurrentUser.email;
            }
        }
        public bool IsUserLogin
        {
            get
            {
                return CurrentUser != null;
            }
        }
        public string UserLoginOrOutString
        {
            get
            {
                if (IsUserLogin)
                {
                    return "注销";
                }
                else
                {
                    return "登陆";
                }
            }
        }
        /// <summary>
        /// Because this is static, the path is resolved once, on first use of the class, and shared
        /// by every instance. It uses the stored user image if that file exists at that moment,
        /// otherwise logo.ico in the application base directory.
        /// </summary>
        static string img = System.IO.File.Exists(Storage.UserImagePath)?Storage.UserImagePath: System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.ico");
        public string UserImage
        {
            get
            {
                return img;
            }
            set
            {
                img = value;
                Notify("UserImage"); 
            }
        }
        [JsonProperty]
        public bool IsCloudOn { get; set; }
        [JsonProperty]
        public bool IsShowBothTCAndRM { get; set; }
        [JsonProperty]
        public bool IsJoinUserEP { get; set; }
        [JsonProperty]
        public bool IsTextReplaceOn { get; set; }
        bool umw = true;
        [JsonProperty]
        public bool IsUserWannaShowMainWindow
        {
            get { return umw; }
            // The preference must be stored before IsShowMainWindow is set, because that setter
            // reads umw. Otherwise turning the preference on would be refused and the window would
            // stay hidden.
            set
            {
                umw = value;
                IsShowMainWindow = value;
                Notify("IsUserWannaShowMainWindow");
            }
        }
        public Visibility CandidateLogoVisibility
        {
            get
            {
                if (IsUserWannaShowMainWindow)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        bool isShowMainWindow = true;
        public bool IsShowMainWindow
        {
            get
            {
                return isShowMainWindow;
            }
            // Requests to show are ignored while the user preference is off. Hiding always applies
            // and hides the main window when it exists; showing shows it.
            set
            {
                if (value)
                {
                    if (!umw)
                    {
                        return;
                    }
                }
                isShowMainWindow = value;
                Notify("IsShowMainWindow");
                Notify("CandidateLogoVisibility");
                if (App.mw!=null)
                if (!value)
                {
                    App.mw.HideWin_Dispatcher();
                }
                else
                {
                    App.mw.ShowWin_Dispatcher();
                }
            }
        }
        int landex;
        [JsonProperty]
        public int LanguageIndex
        {
            get
            {
                return landex;
            }
            // Every assignment reapplies the language dictionary at once through
            // ChangeLanguageResource.
            set
            {
                landex = value;
                ChangeLanguageResource();
                Notify("LanguageIndex");
            }
        }
        /// <summary>
        /// With these defaults only the settings icon is shown, so IconWinWidth starts at 40 × 1 +
        /// 160 = 200.
        /// </summary>
        bool showDict = false;
        bool showCutScreen = false;
        bool showEmoji = false;
        bool showSettings = true;
        bool showHelp = false;
        bool showUser = false;
        bool showKeyBoard = false;
        bool isonupdate = false;
        [JsonProperty]
        public bool IsONUpdate
        {
            get { return isonupdate; }
            set { isonupdate = value; Notify("IsONUpdate");Notify("IsUpdateGUIEnable"); }
        }
        string updateStatus = "";
        public string UpdateStatus
        {
            get { return updateStatus; }
            set { updateStatus = value;Notify("UpdateStatus"); }
        }
        public bool IsUpdateGUIEnable
        {
            get
            {
                return !IsONUpdate;
            }
        }
        [JsonProperty]
        public string token { get; set; }
        [JsonProperty]
        public bool IsShowDictExplanation { get; set; }
        bool ismixdInput = false;
        [JsonProperty]
        public bool IsMixdInput
        {
            // True forces TransType to 3. False resets TransType to 0 only if it was 3, so other
            // transfer types are left alone. In both cases the field ends up matching whether
            // TransType is 3.
            set {
                ismixdInput = value;
                if (value == true)
                {
                    TransType = 3;
                }
                else
                {
                    if (TransType == 3)
                    {
                        TransType = 0;
                    }
                }
                Notify("IsMixdInput");
                Notify("IsTransUIEnable");
            }
            get { return ismixdInput; }
        }

        /// <summary>
        /// Most of these are auto-properties that never notify, and UserDisplayName is derived.
        /// After they are assigned, this call makes bound controls re-read them.
        /// </summary>
        public void NotifyBaseSettings()
        {
            Notify("IsShowBothTCAndRM");
            Notify("IsMixdInput");
            Notify("IsShowDictExplanation");
            Notify("IsAllowHanyupinyinAsInput");
            Notify("UserDisplayName");
        }
        [JsonProperty]
        public bool IsFYEnable { get; set; }
        [JsonProperty]
        public bool IsBLYEnable { get; set; }
        bool isUserFYEnable = true;
        bool isUserBLYEnable = true;
        [JsonProperty]
        public bool IsUserFYEnable { get { return isUserFYEnable; } set { isUserFYEnable = value; Notify("IsUserFYEnable"); } }
        [JsonProperty]
        public bool IsUserBLYEnable { get { return isUserBLYEnable; } set { isUserBLYEnable = value; Notify("IsUserBLYEnable"); } }
        [JsonProperty]
        public bool IsAllowHanyupinyinAsInput { get; set; }
        [JsonProperty]
        public bool IsDev { get; set; }
        /// <summary>
        /// This is the page size read live by CandidateWindowViewModel.length, and its setter
        /// raises no notification. CandidateItemCountList offers the values 4 to 9.
        /// </summary>
        int listCount = 5;
        [JsonProperty]
        public int CandidateListWordCount
        {
            get
            {
                return listCount;
            }
            set
            {
                listCount = value;
            }
        }
        List<int> candidateItemCountList = new List<int> { 4, 5, 6, 7, 8, 9 };
        public List<int> CandidateItemCountList
        {
            get
            {
                return candidateItemCountList;
            }
        }
        /// <summary>
        /// Shows user and settings and hides cut screen, dictionary and emoji, while ShowKeyBoard
        /// keeps its value. A chained assignment runs both setters, so every change is notified.
        /// </summary>
        public void ResetIconSettings()
        {

            ShowCutScreen = ShowDict = false;
            ShowEmoji= false;
            ShowUser = ShowSettings = true;
        }
        public Settings_Dict_ViewModel dictsets = new Settings_Dict_ViewModel();
        /// <summary>
        /// Builds one menu entry per MahApps accent, holding its name and its AccentColorBrush
        /// resource, which is null if that resource is not a Brush. It then sets font size 1
        /// through the property, so the font-size resource and height 45 are in place from
        /// construction.
        /// </summary>
        public AppSettings()
        {
            AccentColors = ThemeManager.Accents.Select(a => new resource.AccentColorMenuData
            {
                Name = a.Name,
                ColorBrush = a.Resources["AccentColorBrush"] as Brush
            }).ToList();
            CandidateFontSize = 1;
        }
        public void Save()
        {
            Storage.Store(Storage.FileNameSettings, this);
        }
        bool isshowicon = true;
        string acColorName;
        public List<SelvaVia.resource.AccentColorMenuData> AccentColors { get; set; }
        /// <summary>
        /// The AccentColorName setter stores the name silently, while this method also notifies
        /// bindings. Neither one applies the theme; InitTheme does that.
        /// </summary>
        public void ChangeAccentColorName(string value)
        {
            acColorName = value;
            Notify("AccentColorName");
        }
        [JsonProperty]
        public string AccentColorName
        {
            get
            {
                return acColorName;
            }
            set
            {
                acColorName = value;
            }
        }
        [JsonProperty]
        public bool IsShowICON
        {
            get
            {
                return isshowicon;
            }
            // The field is stored and notified before the tray icon is touched. If App.mw or its
            // notify icon is not available yet, the exception is swallowed and the value is still
            // kept.
            set
            {
                try
                {
                    isshowicon = value;
                    Notify("IsShowICON");
                    App.mw.notifyIcon.Visible = value;
                }
                catch
                {

                }
            }
        }
        public List<FontFamily> CandidateFontFamilyList
        {
            get
            {
                return null;
            }
        }
        int candidateFontSize = 1;
        /// <summary>
        /// Four size steps keyed 0 to 3, each pairing the CandidateFontSize resource value with the
        /// candidate window height.
        /// </summary>
        static Dictionary<int, CandidateFontSizeStruct> CandidateFontSizeDict = new Dictionary<int, CandidateFontSizeStruct>
        {
            {0,new CandidateFontSizeStruct{Height=38,Size=14.4 } },
            {1,new CandidateFontSizeStruct{Height=45,Size=18 } },
            {2,new CandidateFontSizeStruct{Height=52,Size=21.8 } },
            {3,new CandidateFontSizeStruct{Height=65,Size=28 } }
        };
        [JsonProperty]
        public int CandidateFontSize
        {
            // Values outside 0 to 3 are ignored. For example, 2 sets the resource to 21.8 and the
            // height to 52. If writing the resource fails, the step is already stored but the
            // height is left unchanged, and CandidateWindowHeight is notified in every case.
            set
            {
                try
                {
                    if (value >= 0 && value < 4)
                    {
                        candidateFontSize = value;
                        Application.Current.Resources["CandidateFontSize"] = CandidateFontSizeDict[value].Size;
                        CandidateWindowHeight = CandidateFontSizeDict[value].Height;
                    }

                }
                catch
                {

                }
                Notify("CandidateWindowHeight");
            }
            get
            {
                return candidateFontSize;
            }
        }
        public double CandidateWindowHeight { get; set; }
        /// <summary>
        /// This is a static default shared by every instance. The setter ignores null and mirrors
        /// any other family into the CandidateFontFamily application resource.
        /// </summary>
        static FontFamily candidateFontFamily = new FontFamily("Arial");
        [JsonProperty]
        public FontFamily CandidateFontFamily
        {
            set
            {
                try
                {
                    if (value == null)
                        return;
                    candidateFontFamily = value;
                    Application.Current.Resources["CandidateFontFamily"] = value;
                }
                catch
                {

                }
            }
            get
            {
                return candidateFontFamily;
            }
        }
        /// <summary>
        /// Applies the baselight theme with the saved accent, then the language dictionary. If any
        /// step throws, only the fallback name Blue is stored: the style is not changed, and the
        /// language step is skipped in this call.
        /// </summary>
        public void InitTheme()
        {
            try
            {
                var theme = ThemeManager.GetAppTheme("baselight");

                var color = ThemeManager.GetAccent(AccentColorName);
                ThemeManager.ChangeAppStyle(Application.Current,
                                            color,
                                            theme);
                ChangeLanguageResource();
            }
            catch
            {
                AccentColorName = "Blue";
            }
        }
       
        static List<string> transTypeStList = new List<string> { "    IAST", "    HK", "    IT", "    MIX" };
        public string Json { get { return JsonConvert.SerializeObject(this); } }
        public string TransTypeButtonContent
        {
            get
            {
                return transTypeStList[TransType];
            }
        }
        struct CandidateFontSizeStruct
        {
            public double Size { get; set; }
            public int Height { get; set; }
        }
        public string GUIVersionText
        {
            get
            {
                return "梵语巴利语输入法 " + App.version;
            }
        }
        public string InputTypeButtonContent
        {
            get
            {
                if (InputType == 0)
                {
                    return "icon1.0/IAST模式.png";
                }
                else
                {
                    return "icon1.0/天城体模式.png";
                }
            }
        }
        /// <summary>
        /// Transfer-type controls are disabled while mixed input is on, because TransType is then
        /// fixed at 3.
        /// </summary>
        public bool IsTransUIEnable
        {
            get
            {
                return !(IsMixdInput);
            }
        }
        public bool IsInputRoman { get { return InputType == 0; } set { } }

    }
}
