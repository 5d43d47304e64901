/*
 * Manages the set of dictionaries, StarDict (.ifo) and MDict (.mdx), and answers word lookups
 * across them. DataList holds the entries shown in the UI and saved as JSON to
 * App.DictsSettingsPath. list holds the opened dictionary objects, each tied to its entry through
 * basedata. initDict rebuilds both lists from the settings file. The add methods run add_dict on
 * background tasks, which checks for duplicates, opens the file, updates both lists and saves.
 * Lookups query every loaded dictionary: get_words merges candidate words, and get_explanation
 * wraps each answer in an HTML block placed after HeadHtmlText.
 */
using SelvaVia.dict;
using RisCaptureLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using System.Collections.ObjectModel;
namespace SelvaVia
{
    public class Dict : ViewModel
    {
        public ObservableCollection<DictTableBase> DataList { get; set; }
        
        public ObservableCollection<string> ReadWordList { get; set; }
        const string star_dict_extend_name = ".ifo";
        const string mdx_extend_name = ".mdx";

        /// <summary>
        /// Opened dictionaries, kept in step with DataList; removal matches them to entries by path
        /// or by their basedata object.
        /// </summary>
        List<IDictBase> list = new List<IDictBase>();
        /// <summary>
        /// The position in this list decides the handler in add_dict: 0 for .ifo, 1 for .mdx.
        /// </summary>
        List<string> dict_extend_name = new List<string>() { star_dict_extend_name, mdx_extend_name };

        public Dict()
        {
        }

        public bool isFirstLoad = true;

        bool isEnableInput = true;
        public bool IsEnableInput
        {
            get { return isEnableInput; }
            set
            {
                isEnableInput = value;
                // IsActive is always the opposite of IsEnableInput, and both are notified.
                IsActive = !value;
                Notify("IsEnableInput");
                Notify("IsActive");
            }
        }

        public bool IsActive { get; set; }

        string um;
        public string UserMsg
        {
            get { return um; }
            set
            {
                um = value;
                // A blank value is stored but raises no notification. Callers append with +=, so
                // messages build up until something clears UserMsg.
                if (string.IsNullOrWhiteSpace(um))
                    return;
                Notify("UserMsg");
                // The message button is shown through the dispatcher because this setter is also
                // reached from background tasks.
                if (dw != null)
                    App.Current.Dispatcher.Invoke(() => { dw.ShowMsgButton(); });
            }
        }

        public DicViewWindow dw { get; set; }

        /// <summary>
        /// 字典管理的配置文件是否保存成功
        /// </summary>
        /// <returns></returns>
        public bool Save()//保存字典管理的配置文件
        {
            try
            {
                File.WriteAllText(App.DictsSettingsPath, CurrentJson);
                return true;
            }
            catch (Exception e)
            {
                // On failure the method returns false and adds the error to UserMsg; the file may
                // then differ from DataList.
                UserMsg += string.Format("[{0} {1}.]  ", "Failed :", e.Message);
                return false;
            }
        }

        public void Close()
        {
            foreach (IDictBase data in list)
                data.Close();

            // This runs after every opened dictionary has been closed.
            isFirstLoad = false;
        }

        public void ReLoad()
        {
            // Selection is reused as a removal mark: it is cleared on every opened dictionary, set
            // again on those whose ReLoad fails, and RemoveSelectedDict then drops those entries
            // and saves. Entries in DataList without an opened object keep their old selection.
            foreach (IDictBase this_dict in list)
            {
                this_dict.basedata.IsSelected = false;
            }

            string no_find = "";
            foreach (IDictBase this_dict in list)
            {
                if (!this_dict.ReLoad())
                {
                    this_dict.basedata.IsSelected = true;
                    // Failed names are joined with ';', e.g. "A;B;".
                    no_find += this_dict.basedata.name + ";";
                }
            }

            if (!string.IsNullOrWhiteSpace(no_find))
            {
                UserMsg+=string.Format("[Dicts {0} can not be found,the data was deleted by SelvaVia.]", no_find);
            }

            RemoveSelectedDict();
            
        }

        /// <summary>
        /// Serialized again from DataList on each read, so it always matches the current list.
        /// </summary>
        public string CurrentJson { get { return Newtonsoft.Json.JsonConvert.SerializeObject(DataList); } }

        void addnewdict(DictTableBase dt, IDictBase d)
        {
            // The entry goes onto the UI list through the dispatcher, because this method is
            // called from a background task.
            AddDictToUIList(dt);
            list.Add(d);
            Save();
        }

        public void awaitAction(string msg)
        {
            IsEnableInput = false;
            Msg = msg;
        }

        public void endAction()
        {
            IsEnableInput = true;
            Msg = "";
        }


        private void getcss(Mdx mdx)
        {
            // Any CSS returned is appended to HeadHtmlText, so every later explanation carries it.
            string css_file = mdx.GetCss();
            if (!string.IsNullOrWhiteSpace(css_file))
            {
                HeadHtmlText += css_file;//添加css文件的效果
                UserMsg += "[a css file was found.]  ";
            }
        }
        public string SelectedWord { get; set; }




        public void initDict()
        {
            ReadWordList = new ObservableCollection<string>();

            awaitAction("await loading dicts");
            // The header is rebuilt first, so CSS from earlier loads is dropped before each mdx
            // file adds its own.
            initHeadHtmlText();

            //读取字典列表和首选项设置
            try
            {
                // A missing, empty or unreadable settings file leaves an empty dictionary list.
                string settings_json = File.ReadAllText(App.DictsSettingsPath);
                DataList = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<DictTableBase>>(settings_json) ?? new ObservableCollection<DictTableBase>();
            }
            catch (Exception)
            {

                DataList = new ObservableCollection<DictTableBase>();
            }

            List<DictTableBase> error_node = new List<DictTableBase>();

            foreach (DictTableBase this_dict in DataList)
            {

                // Every entry whose type is not "mdx" is opened as a StarDict.
                if (this_dict.type == "mdx")
                {
                    if (!File.Exists(this_dict.path))
                    {
                        error_node.Add(this_dict);
                        continue;
                    }

                    bool isRead = false;
                    // Only when isRead is true is the returned object kept and bound to the saved
                    // entry. Otherwise a fresh Mdx is opened from the path.
                    Mdx dict = Mdx.GetMdx(this_dict, ref isRead);

                    if (!isRead)
                    {
                        dict = new Mdx(this_dict.path);
                    }
                    else
                    {
                        dict.basedata = this_dict;
                    }

                    HeadHtmlText += dict.GetCss();//添加css文件的效果
                    list.Add(dict);
                }
                else
                {
                    StarDict dict = new StarDict(this_dict);

                    if (!dict.isRightDict)
                    {
                        error_node.Add(this_dict);
                        continue;
                    }

                    list.Add(dict);
                }

            }

            //清除无法找到的词典
            App.Current.Dispatcher.Invoke(() =>
            {
                foreach (DictTableBase e in error_node)
                {
                    DataList.Remove(e);
                }
            });

            endAction();

        }

        public void SelectAllDict(bool b)
        {
            foreach (DictTableBase dt in DataList)
                dt.IsSelected = b;
        }

        public void SelectAllDictInvert()
        {
            foreach (DictTableBase dt in DataList)
                dt.IsSelected = !dt.IsSelected;
        }

        void AddDictToUIList(DictTableBase x)
        {

            App.Current.Dispatcher.Invoke(() =>
            {
                DataList.Add(x);
            });
        }

        public void RemoveDict(DictTableBase data)
        {
            // Opened objects are matched by path and the entry by reference.
            list.RemoveAll(x => x.basedata.path == data.path);
            DataList.Remove(data);
            Save();
        }

        public int SelectedCount { get { return DataList.Count(x => x.IsSelected); } }

        public void RemoveSelectedDict()
        {
            List<DictTableBase> dl = new List<DictTableBase>();

            // Selected entries are collected first, because removing them during the enumeration
            // would break it.
            foreach (DictTableBase d in DataList)
            {
                if (d.IsSelected)
                    dl.Add(d);
            }

            foreach (DictTableBase d in dl)
                DataList.Remove(d);

            // Opened objects are matched here through Contains on their basedata entry, not by
            // path as in RemoveDict.
            list.RemoveAll(x => dl.Contains(x.basedata));
            Save();
        }

        private bool user_add_new_mdx_dict(string path)
        {

            Mdx dict = new Mdx(path);

            if (!dict.IsGetInfo)
            {
                MessageBox.Show("Error When Open Mdict File,for the File is missing or corrupted.");
                return false;
            }

            getcss(dict);
            addnewdict(dict.data, dict);
            return true;
        }

        private bool user_add_new_star_dict(string path)
        {
            // The last four characters, the ".ifo" extension, are removed, so "dicts/abc.ifo" is
            // opened as "dicts/abc".
            StarDict dict = new StarDict(path.Substring(0, path.Length - 4));

            if (!dict.isRightDict)
            {
                MessageBox.Show("Error When Open Stardict File,for the File is missing or corrupted.");
                return false;
            }

            addnewdict(dict.data, dict);
            return true;
        }

        public async Task AddDictAsync(string path)
        {
            // add_dict runs on the thread pool. This overload does not clear the three result
            // lists, so its results add to those of the last run.
            Task t = new Task(new Action<object>(add_dict), path);
            t.Start();
            await t;
        }

        public bool IsContainPath(string path, int index)
        {
            // Only file names are compared, so the same file name in another folder counts as a
            // duplicate. The comparison is culture-sensitive and case-sensitive.
            string file_name = Path.GetFileName(path);

            foreach (DictTableBase data in DataList)
            {
                string tgt = Path.GetFileName(data.path);
                // For .ifo files the extension is added to the stored name, so an entry stored as
                // "abc" matches a new "abc.ifo".
                if (index == 0) tgt += star_dict_extend_name;
                if (tgt.CompareTo(file_name) == 0)
                    return true;
            }

            return false;
        }

        private void add_dict(object _path)
        {
            string path = _path as string;

            if (string.IsNullOrWhiteSpace(path))
                return;

            // Files with any other extension are ignored and go into none of the result lists.
            int index = dict_extend_name.FindIndex(x => path.EndsWith(x));
            if (index < 0)
                return;

            if (IsContainPath(path, index))
            {
                new_dict_exist_list.Add(path);
                UserMsg += "[a same dict existed already.]  ";
                return;
            }

            bool isRight=false;

            if (index==0)
            {
                isRight=user_add_new_star_dict(path);
            }
            else if (index == 1)
            {
                isRight = user_add_new_mdx_dict(path);
            }

            if (isRight)
            {
                new_dict_pass_list.Add(path);
            }
            else
            {
                new_dict_failed_list.Add(path);
            }
        }

        public List<string> new_dict_failed_list = new List<string>();
        public List<string> new_dict_pass_list = new List<string>();
        public List<string> new_dict_exist_list = new List<string>();

        string last_root { get; set; }
        int last_depth { get; set; }

        /// <summary>
        /// Root and depth are stored in fields because the parameterless Action that runs on the
        /// background task reads them from there.
        /// </summary>
        public async Task AddDictAsync(string root, int depth)
        {
            new_dict_exist_list.Clear();
            new_dict_pass_list.Clear();
            new_dict_failed_list.Clear();
            last_root = root;
            last_depth = depth;

            Task t = new Task(new Action(add_dict_by_root_and_depth));
            t.Start();
            await t;
        }

        private void add_dict_by_root_and_depth()
        {
            foreach (string str in getFiles(last_root, last_depth))
            {
                add_dict(str);
                // The 100 ms pause between files is there so a file can be released before the
                // next one is opened.
                Thread.Sleep(100);//防止文件未释放
            }
        }

        private List<string> getFiles(string root, int depth)
        {
            // Returns null for depth 0 or less. Depth 1 lists only root's own files; depth 2 also
            // lists the files in its direct subfolders, with subfolder files placed before root's
            // own.
            if (depth <= 0)
                return null;

            List<string> tempList = new List<string>();

            foreach (string d in Directory.EnumerateDirectories(root))
            {
                List<string> tempNameList = getFiles(d, depth - 1);
                if (tempNameList != null)
                    tempList.AddRange(tempNameList);
            }

            tempList.AddRange(Directory.EnumerateFiles(root));

            return tempList;
        }

        public async Task<string> GetExplanationAsync(string input)
        {
            // Get*Async and the plain versions share the same worker; the async forms run it on
            // the thread pool.
            Task<string> task = new Task<string>(() => get_explanation(input));
            task.Start();
            return await task;
        }


        public string GetExplanation(string input)
        {
            return get_explanation(input);
        }


        public async Task<List<string>> GetWordsAsync(string _input)
        {
            Task<List<string>> task = new Task<List<string>>(() => get_words(_input));
            task.Start();
            return await task;
        }

        public List<string> GetWords(string _input)
        {
            return get_words(_input);
        }

        private List<string> get_words(string input)
        {
            HashSet<string> temp = new HashSet<string>();

            foreach (IDictBase data in list)
            {
                // Only loaded dictionaries are queried; the set removes words that several
                // dictionaries return.
                if (data.basedata.IsLoaded)
                    temp.UnionWith(data.GetWords(input));

                // The loop stops once the set holds at least 40 words per opened dictionary. With
                // 3 dictionaries it stops at 120 or more, since the check comes after each union.
                if (temp.Count >= list.Count * 40)
                    break;
            }

            List<string> readwordlist = temp.ToList();
            readwordlist.Sort();

            return readwordlist;
        }

        /// <summary>
        /// {0} takes the dictionary name and {1} its explanation HTML.
        /// </summary>
        const string contentHtml = "\r\n<div>\r\n<div class=\"titleDiv\">\r\n<input class=\"fToggleButton\" type=\"button\" value=\"-\">\r\n{0}\r\n</div>\r\n<br/>\r\n<div class=\"contentText\">\r\n{1}\r\n<hr/>\r\n</div>\r\n</div>";

        /// <summary>
        /// 查询单词释义
        /// </summary>
        /// <returns></returns>
        private string get_explanation(string word)
        {
            // Returns null for a blank word, and also when no loaded dictionary has an answer.
            // Otherwise the result is the header followed by one block per answering dictionary,
            // in list order.
            if (string.IsNullOrWhiteSpace(word))
                return null;

            string content = "";
            string html = "";
            foreach (var data in list)
            {
                if (data.basedata.IsLoaded)
                {
                    html = data.GetExplanation(word);
                    if (!string.IsNullOrWhiteSpace(html))
                    {
                        content += string.Format(contentHtml, data.basedata.name, html);
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(content))
                return null;

            return HeadHtmlText + content;

        }

        private void initHeadHtmlText()
        {
            double currentScaling = DisplaySettings.Scaling;
            // Sizes scale with the display setting, and InvariantCulture keeps '.' as the decimal
            // point in CSS; a scaling of 1.5 gives "30px" and "37.5px".
            string buttonHeight = (currentScaling * 20).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px";
            string buttonWidth = (currentScaling * 25).ToString(System.Globalization.CultureInfo.InvariantCulture) + "px";
            string content = Properties.Resources.head_html;
            HeadHtmlText = content.Replace("button_height", buttonHeight).Replace("button_width", buttonWidth);
        }

        public string HeadHtmlText { get; set; }

    }
}
