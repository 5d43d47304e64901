/*
 * Keeps the dictionaries that lookups read from: server categories with their downloaded item
 * lists, the user's own categories with item lists parsed from tab-separated text, and a system
 * word list. init loads all of these from local storage. GetAllCategories then replaces the
 * category list from the server, keeping local download flags, downloads category images, applies
 * incremental item changes and saves. setPinYinCandidate and GetExplanation scan the server item
 * lists first and SysTheas second, and take the first match. IsEnableInput and Msg report progress
 * to the bound view while the long operations run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Windows;
using System.Net.Http;

namespace SelvaVia
{
    //载入辞典
    //
    public class ThesaurusPresenter : ViewModel
    {

        /// <summary>
        /// Splits UserCategories by numeric language, 0 into UserFYList and 1 into UserBLYList, so
        /// a category with any other value shows in neither list. It saves the full list unless
        /// init is running, then notifies the view. Call it after every change to UserCategories so
        /// the lists and the saved file stay in step.
        /// </summary>
        private void UserCategoriesChanged()
        {
            UserFYList = UserCategories.FindAll(x => x.language == 0);
            UserBLYList = UserCategories.FindAll(x => x.language == 1);
            if (!isinit) Storage.Store(Storage.FileNameUserThesaurusCategories, UserCategories);
            Notify("UserFYList");
            Notify("UserBLYList");
        }

        /// <summary>
        /// 同步用户词库
        /// </summary>
        /// <param name="list"></param>
        /// <param name="ca"></param>
        /// <returns></returns>
        public async Task<bool> SyncUserThesaurus(List<ThesaurusItem> list, ThesaurusCategory ca)
        {
            //整理
            try
            {
                //储存
                string path = Storage.GetThesaurusPath(ca.filename);
                // The upload starts only after the local store succeeds. A failed store, or an
                // exception from either, yields false.
                if (!await Task.Run(() => Storage.StoreTheas(path, list))) return false;
                await App.hs.uploadUserThesa(new List<ThesaurusCategory>() { ca });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only UserCategories and its saved file change here. The item list for the category stays
        /// in UserThesaurusItems, and the server file is addressed by the category's filename.
        /// </summary>
        public async void RemoveUserThesaurus(ThesaurusCategory item)
        {
            // The removal is persisted locally by UserCategoriesChanged before the server
            // delete. The caller does not wait for that delete, and a failed delete is dropped.
            UserCategories.Remove(item);
            UserCategoriesChanged();
            try
            {
                await App.hs.DeleteUserFile(new List<string>() { item.filename });
            }
            catch { }
        }

        /// <summary>
        /// Builds a new private user dictionary from text read from filepath when isFromFile is
        /// set, else from str. Each non-blank line of at least three characters that has at least
        /// two tab-separated fields becomes an item, with TC from the first field and RM from the
        /// second; extra fields are ignored. For example "abc\tdef" gives TC "abc" and RM "def".
        /// IsSuccess is true only when SyncUserThesaurus succeeds. Message carries the truncation
        /// note, "无效数据" when nothing parsed, or an exception's message.
        /// </summary>
        public async Task<FBResult> SetupThesaurus(bool isFromFile, string str, string filepath, ThesaurusLanguageEnum type,string _brief,string _name)
        {
            FBResult result = new FBResult();
            string _str = "";
            string message = "";
            try
            {
                if (isFromFile)
                {
                    _str = File.ReadAllText(filepath);
                }
                else
                {
                    _str = str;
                }
                List<ThesaurusItem> itemslist = new List<ThesaurusItem>();


                int count = 0;

                // Splitting on '\r' and '\n' separately turns each CRLF into an empty piece, which
                // the blank check below drops, so input may use CRLF or LF line ends.
                foreach (var item in _str.Split(ThesaurusSplitChar))
                {
                    if (!string.IsNullOrWhiteSpace(item) && item.Length >= 3)
                    {
                        string[] sp = item.Split('\t');
                        if (sp.Length >= 2)
                        {
                            var value = new ThesaurusItem()
                            {
                                TC = sp[0],
                                RM = sp[1],
                            };
                            // The check comes before the add, so the loop stops at the 1001st parsed
                            // entry without adding it. Lines skipped above do not count.
                            if (count >= 1000)
                            {
                                message += "词条个数过多，位置在1000之后的词条未被添加.";
                                break;
                            }
                            itemslist.Add(value);
                            count++;
                        }
                    }
                }
                // count equals the number of items added, so zero means no line had a
                // tab-separated pair.
                if (count == 0)//如果没有
                {
                    result.Message = "无效数据";
                    return result;
                }

                // The name has the form "{userID}_{timestamp}". It becomes the local file name
                // through GetThesaurusPath and the key that RemoveUserThesaurus sends to the
                // server.
                string filename = string.Format("{0}_{1}", App.settings.CurrentUser.userID, GeneralHelper.GetTimestamp());
                var category = new ThesaurusCategory()
                {
                    thesaBrief = _brief,
                    thesaName = _name,
                    IsPrivate = true,
                    language = (int)type,
                    filename = filename,
                };
                //用户词库更新
                UserThesaurusItems[category] = itemslist;
                // The category enters memory before the sync. Because SyncUserThesaurus catches
                // its own failures, UserCategoriesChanged below still runs and saves the category
                // even when IsSuccess comes back false.
                UserCategories.Add(category);
                try
                {
                    result.IsSuccess = await SyncUserThesaurus(itemslist, category);
                    result.Message = message;
                    // 更新字典（用户)
                    UserCategoriesChanged();
                }
                catch
                {
                }
                return result;//成功
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                return result;//失败
            }
        }
        // 直接添加
        private void setupThesaurusFromString(string input)
        {

        }

        private HttpService http { get { return App.hs; } }
        public AppSettings settings { get { return App.settings; } }

        /// <summary>
        /// Refreshes server categories. If the request throws or returns null, input is re-enabled
        /// and Categories is left unchanged. Otherwise each server entry takes IsLocal and
        /// updateTimespan from the local entry with the same thesaID, so the download state
        /// survives the refresh.
        /// </summary>
        public async Task GetAllCategories()
        {
            IsEnableInput = false;
            Msg = "loaing data from server..";
            //原始的
            List<ThesaurusCategory> list = Categories;
            if (list == null) list = new List<ThesaurusCategory>();
            List<ThesaurusCategory> new_list = null;
            bool iserror = false;
            try
            {
                new_list = await http.GetAllDictBaseInfoAsync();//获取字典基本资料
            }
            catch
            {
                iserror = true;
            }
            if (new_list == null | iserror) //连接服务器不成功
            {
                IsEnableInput = true;
                return;
            }
            //合并本地资料到服务器资料
            foreach (ThesaurusCategory x in new_list)
            {
                ThesaurusCategory item = list.Find(y => y.thesaID == x.thesaID);//这个词库在本地已存在
                if (item != null)
                {
                    x.IsLocal = item.IsLocal;
                    x.updateTimespan = item.updateTimespan;
                }
            }
            //下载图片
            Msg = "loaing category images...";
            // Images are saved as "{thesaID}.png" and downloaded one at a time on the shared
            // WebClient. A failed download points ImgLocalPath at the packaged logo instead.
            App.CreateFolder(FilePathCategorisImagePath);
            foreach (var x in new_list)
            {
                string savepath = Path.Combine(FilePathCategorisImagePath, x.thesaID + ".png");
                try
                {
                    await client.DownloadFileTaskAsync(x.thesaPic, savepath);
                    x.ImgLocalPath = savepath;
                }
                catch (Exception)
                {
                    x.ImgLocalPath = defaultCategorisImagePath;
                }
            }
            Msg = "updating thesaurus...";
            //更新词库
            //增量更新后端服务器

            foreach (var x in new_list)
            {
                // Only dictionaries already on disk get incremental updates. modifyType 0 adds the
                // item, 1 removes every item with the same TC and adds the new one, and any other
                // value removes them. For example, a list holding TC "a" twice receives a modify
                // for "a": both are removed and one is added.
                if (x.IsLocal)
                {
                    // The lookup goes by thesaID, so it finds the list stored under the old
                    // category object. When none exists it returns a fresh empty list.
                    List<ThesaurusItem> itemlist = GetThesaurusItemList(x);
                    List<ThesaurusItem> changeitems = null;
                    try
                    {
                        // A failed request leaves this dictionary as it was.
                        changeitems = await App.hs.UpdateThesa(x);//增量更新
                        foreach (var ee in changeitems)
                        {
                            if (ee.modifyType == 0)//增加
                            {
                                itemlist.Add(ee);
                            }
                            else if (ee.modifyType == 1)//修改
                            {
                                itemlist.RemoveAll(tt => tt.TC == ee.TC);
                                itemlist.Add(ee);
                            }
                            else //删除
                            {
                                itemlist.RemoveAll(tt => tt.TC == ee.TC);
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The file is rewritten only when at least one change arrived. Otherwise the
                    // disk copy already matches the list.
                    if (changeitems != null && changeitems.Count > 0) //变化
                    {
                        //储存
                        Storage.StoreTheas(Storage.GetThesaurusPath(x.thesaID), itemlist);
                    }
                    // The list is stored under the new server object x, the same object Categories
                    // will hold after the assignment below.
                    ThesaurusItems[x] = itemlist;
                }
            }
            Msg = "saving...";
            // The Categories setter rebuilds FY_List and BLY_List from the new list.
            Categories = new_list;
            foreach (var item in Categories)
            {
                // Server dictionaries use thesaID as their file name. initThesaurusList reads them
                // by thesaID and DownLoadThesaurus writes them through
                // GetThesaurusPath(item.filename).
                item.filename = item.thesaID;
            }
            await Task.Run(() => Storage.Store(Storage.FileNameThesaurusCategories, Categories));
            // The system word list is downloaded again on every refresh, before the view is told
            // that Categories changed.
            await DownloadSysTheas();
            Notify("Categories");
            IsEnableInput = true;
        }

        private byte[] byteList { get; set; }

        /// <summary>
        /// 外调方法
        /// </summary>
        /// <param name="item"></param>
        /// 
        public async void DownLoadThesaurus(ThesaurusCategory item)
        {
            IsEnableInput = false;
            Msg = string.Format("Downloading Thesaurus {0}", item.thesaName);
            List<ThesaurusItem> list;
            try
            {
                // A failed download re-enables input and returns with nothing changed.
                list = await http.DownloadDictByID(item.thesaID, item);//获取字典
            }
            catch
            {
                IsEnableInput = true;
                return;
            }
            Msg = string.Format("analysing Thesaurus {0}", item.thesaName);
            // The list is usable in this session as soon as it is assigned here, even if the store
            // below fails.
            ThesaurusItems[item] = list;
            Msg = string.Format("Storing Thesaurus {0}", item.thesaName);
            //储存
            string thepath = Storage.GetThesaurusPath(item.filename);
            // IsLocal is set only after the file is written, so init reads the dictionary next
            // time only when it reached disk. On failure the user is told and the message stays on
            // screen for 5 seconds.
            bool flag = await Task.Run(() => Storage.StoreTheas(thepath, list));
            if (flag)
            {
                item.IsLocal = true;
                await Task.Run(() => Storage.Store(Storage.FileNameThesaurusCategories, Categories));
            }
            else
            {
                MessageBox.Show(string.Format("an error occured when loading {0},ReDownload,or Connect us.", item.thesaName));
                Msg = string.Format("an error occured,ReDownload,or Connect us.");
                await Task.Delay(5000);
            }
            await Task.Run(() => Storage.Store(Storage.FileNameThesaurusCategories, Categories));
            IsEnableInput = true;
        }

        public Dictionary<ThesaurusCategory, List<ThesaurusItem>> UserThesaurusItems = new Dictionary<ThesaurusCategory, List<ThesaurusItem>>();
        public Dictionary<ThesaurusCategory, List<ThesaurusItem>> ThesaurusItems = new Dictionary<ThesaurusCategory, List<ThesaurusItem>>();

        /// <summary>
        /// Matches by thesaID, not by object. When nothing matches it returns a new empty list that
        /// is not added to ThesaurusItems.
        /// </summary>
        public List<ThesaurusItem> GetThesaurusItemList(ThesaurusCategory c)
        {
            try
            {
                return ThesaurusItems.First(x => x.Key.thesaID == c.thesaID).Value;
            }
            catch
            {
                return new List<ThesaurusItem>();
            }
        }
        /// <summary>
        /// Matches by filename and returns null when nothing matches, unlike GetThesaurusItemList.
        /// </summary>
        public List<ThesaurusItem> GetUserThesaurusItemList(ThesaurusCategory c)
        {
            try
            {
                return UserThesaurusItems.First(x => x.Key.filename == c.filename).Value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取拼音候选词
        /// </summary>
        /// <param name="py"></param>
        /// <param name="input"></param>
        public async void SetPinYinCandidate(CandidateItem py, string input)
        {
            // Waits 500 ms before searching off the UI thread. The method is async void, so the
            // caller gets no completion signal and each call runs its own search.
            await Task.Delay(500);
            await Task.Run(() => setPinYinCandidate(py, input));
        }
        /// <summary>
        /// Fills py from the first item whose pinyin, with apostrophes removed, starts with input,
        /// ignoring case. For example pinyin "ni'hao" becomes "nihao" and matches input "nih".
        /// Server dictionaries are searched first, then SysTheas. A null SysTheas throws inside the
        /// second try and is caught, so it ends at the "×" fallback like a miss.
        /// </summary>
        private void setPinYinCandidate(CandidateItem py, string input)
        {
            try
            {
                var theas = ThesaurusItems;
                foreach (var kv in theas)
                {
                    foreach (var item in kv.Value)
                    {
                        if (!string.IsNullOrWhiteSpace(item.pinyin) && item.pinyin.Replace("'", "").IndexOf(input, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            py.RM = item.RM;
                            py.TC = item.TC;
                            py.set_content();
                            return;
                        }
                    }
                }
            }
            catch
            {

            }
            try
            {
                foreach (var item in SysTheas)
                {
                    if (!string.IsNullOrWhiteSpace(item.pinyin) && item.pinyin.Replace("'", "").IndexOf(input, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        py.RM = item.RM;
                        py.TC = item.TC;
                        py.set_content();
                        return;
                    }
                }
            }
            catch { }
            py.Content = "×";
            return;
        }

        /// <summary>
        /// Returns the explain of the first item whose TC equals c.TC exactly, case-sensitively,
        /// searching server dictionaries and then SysTheas. It returns "undefined." for a null
        /// candidate or no match; user dictionaries are not searched.
        /// </summary>
        public string GetExplanation(CandidateItem c)
        {
            if (c == null) return "undefined.";
            var theas = ThesaurusItems;
            foreach (var kv in theas)
            {
                foreach (var item in kv.Value)
                {
                    if (!string.IsNullOrWhiteSpace(item.TC) && item.TC == c.TC)
                    {
                        return item.explain;
                    }
                }
            }
            //SysThesa下，未载入时为 null
            foreach (var item in SysTheas ?? Enumerable.Empty<ThesaurusItem>())
            {
                if (!string.IsNullOrWhiteSpace(item.TC) && item.TC == c.TC)
                {
                    return item.explain;
                }
            }
            return "undefined.";
        }

        /// <summary>
        /// Shared by the image downloads in GetAllCategories, which await each download before
        /// starting the next.
        /// </summary>
        private System.Net.WebClient client = new System.Net.WebClient();

        public static readonly string FilePathCategorisImagePath = Storage.GetFileDirectory(Storage.FolderNameThesaurusCategoryImg);
        public static readonly string FilePathThesaurus = Storage.GetFileDirectory(Storage.FolderNameThesaurus);
        /// <summary>
        /// Pack URI of the packaged logo, used as ImgLocalPath when a category image fails to
        /// download.
        /// </summary>
        public const string defaultCategorisImagePath = "pack://application:,,,/SelvaVia;component/icon1.0/logo.png";

        private List<ThesaurusCategory> categories;
        /// <summary>
        /// The setter splits categories by the thesaLanguage text "梵语" or "巴利语", while user
        /// categories are split by their numeric language. Setting null keeps the earlier FY_List
        /// and BLY_List.
        /// </summary>
        public List<ThesaurusCategory> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                if (categories == null) return;
                FY_List = Categories.FindAll(x => x.thesaLanguage == "梵语");
                BLY_List = Categories.FindAll(x => x.thesaLanguage == "巴利语");
                Notify("FY_List");
                Notify("BLY_List");
            }
        }

        /// <summary>
        /// DownLoadThesaurus is async void, so every missing dictionary starts downloading at once.
        /// They share IsEnableInput and Msg, so input is re-enabled when the first one finishes.
        /// </summary>
        public void DownLoadAllThesaurus()
        {
            foreach (var c in Categories)
            {
                if (!c.IsLocal) DownLoadThesaurus(c);
            }
        }

        public List<ThesaurusCategory> FY_List { get; set; } = null;
        public List<ThesaurusCategory> BLY_List { get; set; } = null;

        public List<ThesaurusCategory> UserFYList { get; set; } = null;

        public List<ThesaurusCategory> UserBLYList { get; set; } = null;
        public List<ThesaurusCategory> UserCategories { get; set; } = null;
        /// <summary>
        /// Both flags live in App.settings, so their values belong to the settings object and not
        /// to this presenter.
        /// </summary>
        public bool IsFYEnable { get { return App.settings.IsFYEnable; } set { App.settings.IsFYEnable = value; Notify("IsFYEnable"); } }
        public bool IsBLYEnable { get { return App.settings.IsBLYEnable; } set { App.settings.IsBLYEnable = value; Notify("IsBLYEnable"); } }

        public ThesaurusLanguage CurrentLanguage { get; set; }
        public List<ThesaurusItem> SysTheas { get; set; }

        public List<ThesaurusLanguage> lan_list { get; set; } = null;

        private Task SetPinYinCandidateTask;

        /// <summary>
        /// Runs initThesaurusList on a separate task and awaits it.
        /// </summary>
        async void initThesaurusListAsync()
        {
            var task = new Task(initThesaurusList);
            task.Start();
            await task;
        }

        public void init()
        {
            // Categories load before their item lists, which iterate them. isinit keeps
            // UserCategoriesChanged from rewriting the file being read. initSysTheas is async
            // void, so its download can still be running after isinit is reset.
            isinit = true;
            initCategories();
            initThesaurusList();

            initUserCategories();
            initUserThesaurusList();

            initSysTheas();
            isinit = false;
        }

        /// <summary>
        /// While true, UserCategoriesChanged skips saving, so loading the user category file does
        /// not rewrite it.
        /// </summary>
        bool isinit = false;

        /// <summary>
        /// When settings say a saved system list exists, it is read from storage and the method
        /// returns, even if the read yields null. Only a read that throws falls through to the
        /// download.
        /// </summary>
        public async void initSysTheas()
        {
            if (settings.IsSysTheasExists)//如果对等
            {
                try
                {
                    SysTheas = Storage.Get<List<ThesaurusItem>>(Storage.FileNameSysTheas);
                    return;//结束
                }
                catch { }
            }
            // The same download as DownloadSysTheas, which drops a failed one.
            await DownloadSysTheas();
        }
        /// <summary>
        /// async 下载系统词典（asynccall)
        /// </summary>
        public async Task DownloadSysTheas()
        {
            try
            {
                // SysTheas is replaced even by a null or empty result, which then skips saving and
                // leaves IsSysTheasExists as it was. An exception leaves SysTheas unchanged.
                List<ThesaurusItem> list = await App.hs.DownloadSysTheas();
                SysTheas = list;
                if (SysTheas == null || SysTheas.Count == 0) return;//没有东西可下载，直接退出
                //else下载成功或不存在现有文件
                Storage.Store(Storage.FileNameSysTheas, SysTheas);
                settings.IsSysTheasExists = true;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Loads the saved user categories, with an empty list when none exist, and rebuilds the
        /// language lists. isinit is set during init, so nothing is written back.
        /// </summary>
        private void initUserCategories()
        {
            UserCategories = Storage.Get<List<ThesaurusCategory>>(Storage.FileNameUserThesaurusCategories);
            if (UserCategories == null) UserCategories = new List<ThesaurusCategory>();
            UserCategoriesChanged();
        }
        /// <summary>
        /// Each user dictionary is read by filename. A read that throws marks the category not
        /// local and leaves it without an entry in UserThesaurusItems.
        /// </summary>
        private void initUserThesaurusList()
        {
            foreach (var c in UserCategories)
            {
                try
                {
                    var list = readThesaurusFile(c.filename);
                    UserThesaurusItems[c] = list;
                }
                catch
                {
                    c.IsLocal = false;
                }
            }
        }
        /// <summary>
        /// Assigning through the property also rebuilds FY_List and BLY_List.
        /// </summary>
        private void initCategories()
        {
            Categories = Storage.Get<List<ThesaurusCategory>>(Storage.FileNameThesaurusCategories);
            if (Categories == null)
                Categories = new List<ThesaurusCategory>();
        }
        /// <summary>
        /// Only categories flagged local are read, by thesaID, with a null thesaID read as "". A
        /// read that throws clears IsLocal.
        /// </summary>
        private void initThesaurusList()
        {
            foreach (var c in Categories)
            {
                if (c.IsLocal)
                {
                    try
                    {
                        var list = readThesaurusFile(c.thesaID ?? "");
                        ThesaurusItems[c] = list;
                    }
                    catch
                    {
                        c.IsLocal = false;
                    }
                }
            }
        }

        private List<ThesaurusItem> readThesaurusFile(string id)
        {
            // Both server and user dictionaries live under the "Thesaurus\\" storage key prefix. A
            // missing file yields an empty list.
            var list = Storage.Get<List<ThesaurusItem>>("Thesaurus\\" + id);
            if (list == null) return new List<ThesaurusItem>();
            return list;
        }
        /// <summary>
        /// Gunzips the bytes, decodes them as UTF-8 JSON into items, and returns null on any
        /// failure.
        /// </summary>
        private List<ThesaurusItem> readThesaurusFromBytes(byte[] bl)
        {
            try
            {
                byte[] s = DeCompression(bl);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<ThesaurusItem>>(Encoding.UTF8.GetString(s));
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// ms.ToArray runs after the gzip stream is disposed, because disposal writes the final
        /// compressed block and footer.
        /// </summary>
        public static byte[] Compress(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
                {
                    zip.Write(bytes, 0, bytes.Length);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Copies decompressed data in 40 KB chunks until Read returns 0, so output of any length
        /// is collected.
        /// </summary>
        public static byte[] DeCompression(byte[] data)
        {
            var ms = new MemoryStream();
            using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(new MemoryStream(data), System.IO.Compression.CompressionMode.Decompress))
            {
                byte[] buffer = new byte[40 * 1024];
                int r;
                while ((r = zip.Read(buffer, 0, buffer.Length)) != 0)
                {
                    ms.Write(buffer, 0, r);
                }
            }
            return ms.ToArray();
        }

        private bool isEnableInput = true;

        /// <summary>
        /// Both characters count as separators; see the split in SetupThesaurus.
        /// </summary>
        private readonly char[] ThesaurusSplitChar = "\r\n".ToCharArray();

        System.Threading.CancellationTokenSource source = new System.Threading.CancellationTokenSource();

        public bool IsEnableInput
        {
            get { return isEnableInput; }
            set
            {
                isEnableInput = value;
                Notify("IsEnableInput");
            }
        }

        /// <summary>
        /// Checks for an exact, case-sensitive name match across both user language lists. User
        /// categories with any other language value are not checked.
        /// </summary>
        public bool IsNameExistInUserThesaurus(string name)
        {
            bool flag = UserBLYList.Any(x => x.thesaName == name);
            bool flag2 = UserFYList.Any(x => x.thesaName == name);
            return flag || flag2;
        }
    }
}
