/*
 * Builds a set of UI strings in four languages from an embedded tab-separated table and exposes
 * each string as a named property. Constructing a Dict sets the shared current language, then runs
 * init. init parses each table row into an STC and stores it, by reflection, in the property named
 * after the row's first column with full-width commas removed. An STC reads the static Dict.LT on
 * every access, so a later language change alters what every existing STC returns.
 */
using System;
using System.Collections.Generic;

namespace FBLanguageLib
{
    public class Dict
    {
        /// <summary>
        /// The integer is cast to LanguageType with no range check. Because LT is static, this
        /// changes the language for every Dict and STC, not just this instance.
        /// </summary>
        public Dict(int _lt)
        {
            LT = (LanguageType)_lt;
            init();
        }

        /// <summary>
        /// Shared by all instances; stays chs until a Dict is constructed or LT is set.
        /// </summary>
        static LanguageType lt = LanguageType.chs;

        public static LanguageType LT
        {
            set { lt = value; }
            get { return Dict.lt; }
        }

        /// <summary>
        /// Looks up a public property by exact name. An unmatched name makes GetProperty return
        /// null and SetValue then fails, so every table key needs a property below.
        /// </summary>
        public void setStcValue(string propertyName, STC stc)
        {
            this.GetType().GetProperty(propertyName).SetValue(this, stc, null);
        }

        public void init()
        {
            // Splitting on '\r' and '\n' separately turns each CR-LF pair, and the string's outer
            // line breaks, into empty entries, which the next line skips.
            string[] lans = lan_str.Split(new[] { '\r', '\n' });
            foreach (string item in lans)
            {
                if (string.IsNullOrEmpty(item)) continue;
                string[] lan_data = item.Trim().Split('\t');
                // Trimming removes the padding before the tab in some first columns. Example:
                // 安装完成，稍后将自动关闭，您也可以手动关闭 becomes 安装完成稍后将自动关闭您也可以手动关闭, the name of a property below.
                string key = lan_data[0].Trim().Replace("，", "");
                STC stc = new STC();
                // Column i goes to LanguageType i, so columns must follow the enum order chs, chr,
                // en, zw. A row with fewer than four columns throws here.
                for (int i = 0; i < 4; i++)
                {
                    stc[(LanguageType)i] = lan_data[i];
                }
                setStcValue(key, stc);
            }
        }
        
        /// <summary>
        /// Filled by init from the table row with the same key; a property with no row stays null.
        /// </summary>
        public STC 提示 { get; set; }
        public STC 屏幕键盘 { get; set; }
        public STC 帮助 { get; set; }
        public STC 点击确认以继续删除操作 { get; set; }
        public STC 详细 { get; set; }
        public STC 已加载 { get; set; }
        public STC 描述 { get; set; }
        public STC 路径 { get; set; }
        public STC 分类 { get; set; }
        public STC 名字 { get; set; }
        public STC 移除 { get; set; }
        public STC 是否加载 { get; set; }
        public STC 保存 { get; set; }
        public STC 词典管理 { get; set; }
        public STC 词典 { get; set; }
        public STC 卸载完成稍后将自动关闭您也可以手动关闭 { get; set; }
        public STC 安装 { get; set; }
        public STC 用户许可协议 { get; set; }
        public STC 同意 { get; set; }
        public STC 安装完成稍后将自动关闭您也可以手动关闭 { get; set; }
        public STC 输入法安装即将完成 { get; set; }
        public STC 正在准备必要的文件 { get; set; }
        public STC 正在注册输入法 { get; set; }
        public STC 检测和卸载已安装版本 { get; set; }
        public STC 检测安装输入法的必要环境 { get; set; }
        public STC 更新 { get; set; }
        public STC 输入法入门 { get; set; }

        public STC 输入法界面 { get; set; }
        public STC 输入法规则 { get; set; }

        public STC 联机获取更多信息 { get; set; }
        public STC 返回 { get; set; }
        public STC 查询 { get; set; }
        public STC 管理 { get; set; }
        public STC 添加 { get; set; }
        public STC 搜索 { get; set; }
        public STC 全不选择 { get; set; }
        public STC 选择全部 { get; set; }
        public STC 反向选择 { get; set; }
        public STC 已经加载 { get; set; }
        public STC 已经存在 { get; set; }
        public STC 加载失败 { get; set; }


        /// <summary>
        /// 多语言文本
        /// </summary>
        public static string lan_str = @"
提示	提示	prompt	སྣེ་སྟོན།
检测安装输入法的必要环境                	檢測安裝輸入法的必要環境	Detection the necessary environment to install the input method	ཞིབ་དཔྱད་ཚད་ལེན་སྒྲིག་སྦྱོར་སྤྱོད་མཁན་དགོས་ངེས་ཀྱི་ཁོར་ཡུག
检测和卸载已安装版本	檢測和卸載已安裝版本	Monitoring and uninstall the installed version	ཞིབ་དཔྱད་ཚད་ལེན་དང་བཏོན་ཟིན་པའི་སྒྲིག་སྦྱོར་པར་གཞི།
正在注册输入法	正在註冊輸入法	Registering	འཇུག་ཐབས་ཐོ་འགོད་བཞིན་པ།
正在准备必要的文件	正在準備必要的文件	Preparing the necessary documents	དགོས་ངེས་ཀྱི་ཡིག་ཆ་གྲ་སྒྲིག་བྱེད་བཞིན་པ།
输入法安装即将完成	輸入法安裝即將完成	Input installation is nearing completion	འཇུག་ཐབས་སྒྲིག་སྦྱོར་འགྲུབ་ལ་ཉེ།
安装完成，稍后将自动关闭，您也可以手动关闭	安裝完成，稍後將自動關閉，您也可以手動關閉	Setup is complete,the Window will automatically close soon. 	སྒྲིག་སྦྱོར་ཚར་སོང་། སྐར་ཆ་2རྗེས་རང་འགུལ་ངང་སྒོ་རྒྱག་འགྲོ་ལ། ཁྱེད་ཀྱིས་ལག་སྒུལ་ཀྱིས་སྒོ་རྒྱག་ཀྱང་ཆོག
同意	同意	Agree	འཐད་པ།
用户许可协议	用戶授權合約	User License Agreement 	སྤྱོད་མཁན་ཆོག་མཆན་གྲོས་མོལ།
安装	安裝	Install	ལྷུ་སྒྲིག
卸载完成，稍后将自动关闭，您也可以手动关闭	卸載完成，稍後將自動關閉，您也可以手動關閉	Uninstall is complete,the Window will automatically close soon. 	བཤིག་ཚར་སོང་། སྐར་ཆ་3རྗེས་ཀྱིས་རང་འགུལ་ངང་སྒོ་རྒྱག་འགྲོ་ལ། ཁྱེད་ཀྱིས་ལག་སྒུལ་ཀྱིས་སྒོ་རྒྱག་ཀྱང་ཆོག
词典	詞典	Dictionary	ཚིག་མཛོད།
词典管理	詞典管理	Dictionary Management	ཚིག་མཛོད་དོ་དམ།
返回	返回	back	back
查询	查询	Query	Query
管理	管理	Management	ད་དོ་དམ།
添加	添加	Add	Add
搜索	搜索	搜索	搜索
选择全部	选择全部	选择全部	选择全部
全不选择	全不选择	全不选择	全不选择
反向选择	反向选择	反向选择	反向选择
已经加载	已经加载	已经加载	已经加载
加载失败	加载失败	加载失败	加载失败
已经存在	已经存在	已经存在	已经存在
保存	保存	Save	བཟོ་བཅོས་ཉར་ཚགས།
是否加载	是否載入	IsLoad	སྣོན་ནམ།
移除	移除	Remove	མེད་པར་གཏོང་།
名字	名字	Name	མིང་།
分类	分類	Types	རིགས་འབྱེད་པ།
路径	路徑	Path	འགྲོ་ལམ།
描述	描述	Description	བརྗོད་པ།
已加载	已載入	Loaded	བསྣན་ཟིན་པ།
详细	詳細	Detailed	ཞིབ་ཆ།
点击确认以继续删除操作	點擊確認以繼續刪除操作	Click OK to continue the deletion	གནན་ནས་མུ་མཐུད་གསུབ་པར་གཏན་འཁེལ་བྱེད་པ།
帮助	幫助	Help	རོགས་རམ།
屏幕键盘	螢幕鍵盤	Screen Keyboard	བརྙེན་ཡོལ་མཐེབ་གཞོང་།
更新	更新	Updates	རིམ་སྤར།
输入法入门	輸入法入門	Introduction	ནང་འཇུག་ཐབས་འཛུལ་སྒོ།
输入法界面	輸入法界面	GUI Guide	ནང་འཇུག་ཐབས་མཐུད་ངོས་ངོ་སྤྲོད།
输入法规则	輸入法規則	Rules	ནང་འཇུག་ཐབས་ཀྱི་སྒྲིག་སྲོལ།
联机获取更多信息	連線獲取更多資訊	Online for more information	འཁར་སྦྲེལ་བྱེད་ནས་བརྡ་འཕྲིན་དེ་འོས་མང་བ་ཐོབ་ལེན་བྱེད་ཆོགས།
";
    }


    public class STC
    {
        string CHS { get; set; }
        string EN { get; set; }
        string ZW { get; set; }
        string CHR { get; set; }

        /// <summary>
        /// Resolved from Dict.LT on each read, so it follows the latest language change.
        /// </summary>
        public string InCurrentLanguage
        {
            get { return this[Dict.LT]; }
        }

        public string this[LanguageType lt]
        {
            get
            {
                switch (lt)
                {
                    case LanguageType.chs: return this.CHS;
                    case LanguageType.en: return this.EN;
                    case LanguageType.zw: return this.ZW;
                    // Returns the chr text for chr and for any value outside the enum's members.
                    default: return this.CHR;
                }
            }
            set
            {
                // Unlike the getter, this ignores values outside the four members.
                switch (lt)
                {
                    case LanguageType.chs: this.CHS = value; break;
                    case LanguageType.en: this.EN = value; break;
                    case LanguageType.zw: this.ZW = value; break;
                    case LanguageType.chr: this.CHR = value; break;
                }
            }
        }
    }

    /// <summary>
    /// init's column loop and the Dict constructor's int depend on these values being 0 to 3.
    /// </summary>
    public enum LanguageType
    {
        chs,//简体
        chr,//繁体
        en,//英文
        zw//藏文
    }
}
