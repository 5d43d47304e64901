/*
 * Builds the candidate list for one input string and keeps a per-input history of chosen
 * candidates. Query passes a '#'-separated record string to QueryInFile, which sets the current
 * input, roman and TC fields and fills the reused tmpList. It then assembles the current item, an
 * optional text-replacement item, the recent choices for that input, the parsed candidates, a
 * cloud marker and a pinyin placeholder, and drops repeats by RM. InputItem records choices in
 * RecentlyInputDict, which is loaded and trimmed at construction and saved hourly by a dispatcher
 * timer; the replacement dictionary is saved only through SaveTRD.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
namespace SelvaVia
{
    /// <summary>
    /// A struct, so reading it from the dictionary yields a copy; date changes must be written
    /// back, while list is a reference and is shared by every copy.
    /// </summary>
    public struct DateTimeAndList
    {
        public DateTime date { get; set; }
        public List<CandidateItem> list { get; set; }
    }

    public class TextReplaceItem
    {
        public string txtInput { get; set; }
        public string txtOutput { get; set; }
    }

    public class Thesaurus
    {
        const int RecentlyInputDict_MaxLength = 2000;
        const char split_Char = '#';
        const char word_word_char = '@';
        #region 【自定义字库数据结构】
        public Dictionary<string, DateTimeAndList> RecentlyInputDict { get; set; }
        public void SaveLru()
        {
            Storage.Store(Storage.FileNameRecentlyInputDict, RecentlyInputDict);
        }
        public Dictionary<string, string> TextReplaceDict { get; set; }
        /// <summary>
        /// Flattens TextReplaceDict into input/output pairs; if the dictionary is null, the
        /// enumeration throws and the getter returns null.
        /// </summary>
        public List<TextReplaceItem> TextReplaceDictJson
        {
            get
            {
                try
                {
                    var list = new List<TextReplaceItem>();
                    foreach (var kv in TextReplaceDict)
                    {
                        list.Add(new TextReplaceItem() { txtInput = kv.Key, txtOutput = kv.Value });
                    }
                    return list;
                }
                catch { return null; }
            }
        }
        /// <summary>
        /// Built on Application.Current.Dispatcher, so a Thesaurus has to be created after the WPF
        /// application exists; it ticks once an hour at background priority.
        /// </summary>
        System.Windows.Threading.DispatcherTimer save_lru_timer = new DispatcherTimer(DispatcherPriority.Background, System.Windows.Application.Current.Dispatcher) { Interval = new TimeSpan(1, 0, 0) };
        public Thesaurus()
        {
            // The 50 slots are allocated once and reused by every query; a 51st parsed candidate
            // would throw, and Query swallows that, keeping the first 50.
            for (var i = 0; i < 50; i++) tmpList[i] = new CandidateItem();
            getlru();
            getTRD();
            save_lru_timer.Tick += Save_lru_timer_Tick;
            save_lru_timer.Start();
        }

        private void Save_lru_timer_Tick(object sender, EventArgs e)
        {
            SaveLru();
        }

        void getlru()
        {
            RecentlyInputDict = Storage.Get<Dictionary<string, DateTimeAndList>>(Storage.FileNameRecentlyInputDict);
            if (RecentlyInputDict == null) RecentlyInputDict = new Dictionary<string, DateTimeAndList>();
            mainTainRecentlyInput();
        }
        void getTRD()
        {
            TextReplaceDict = Storage.Get<Dictionary<string, string>>(Storage.FileNameTextReplaceDict);
            if (TextReplaceDict == null) TextReplaceDict = new Dictionary<string, string>();
        }
        public void SaveTRD()
        {
            Storage.Store(Storage.FileNameTextReplaceDict, TextReplaceDict);
        }
        public void RemoveItemFromLRU(string input)
        {
            if (RecentlyInputDict.ContainsKey(input))
            {
                RecentlyInputDict.Remove(input);
            }
        }
        private void mainTainRecentlyInput()
        {
            // Trimming starts only once there are 2000 or more entries. It then drops inputs whose
            // history holds a single candidate and was last used more than 15 whole days ago;
            // entries with several candidates are kept however old they are.
            if (RecentlyInputDict_MaxLength > RecentlyInputDict.Count) return;
            var needRemove = new List<string>();
            foreach (var item in RecentlyInputDict)
            {
                if (item.Value.list.Count == 1)
                {
                    if ((DateTime.Now - item.Value.date).Days > 15)
                        needRemove.Add(item.Key);
                }
            }
            // Removal is done after the loop, because changing a dictionary while enumerating it
            // throws.
            foreach (var item in needRemove) RecentlyInputDict.Remove(item);
        }
        CandidateItem[] tmpList = new CandidateItem[50];
        CandidateItem TextReplaceItem = new CandidateItem();
        CandidateItem CurrentInputItem = new CandidateItem();

        CandidateItem CloudItem = new CandidateItem() { Content = "☁️", RM = "☁️", TC = "☁️" };

        HashSet<string> candidatehashset = new HashSet<string>();
        HashSet<CandidateItem> needRemoveList = new HashSet<CandidateItem>();
        /// <summary>
        /// 这里是为了反转list，要插队
        /// 注意到尾，也就是低频的先添加，高频的太后
        /// </summary>
        /// <param name="input"></param>
        /// <param name="item"></param>
        public void InputItem(string input, CandidateItem item)
        {
            DateTimeAndList tmp;
            var res = RecentlyInputDict.ContainsKey(input);
            // The cloud marker is never recorded; the ContainsKey lookup before this check has no
            // side effect.
            if (input == "☁️") return;
            if (res)
            {
                tmp = RecentlyInputDict[input];
                tmp.date = DateTime.Now;
                // Writes the updated struct copy back; without this the new date would be lost.
                RecentlyInputDict[input] = tmp;
            }
            else
            {
                tmp = new DateTimeAndList() { date = DateTime.Now, list = new List<CandidateItem>() };
                RecentlyInputDict[input] = tmp;
            }
            // Any older entry with the same RM is removed and a copy is put at the front, so the
            // list is newest-first with unique RM and at most 5 items. Example: history
            // [A,B,C,D,E] plus choosing C gives [C,A,B,D,E]; choosing a new F then gives
            // [F,C,A,B,D].
            tmp.list.RemoveAll(x => x.RM == item.RM);
            // Only RM and TC are copied into a new item, so later content changes on the chosen
            // item don't reach the history.
            tmp.list.Insert(0, new CandidateItem() { RM = item.RM, TC = item.TC });
            if (tmp.list.Count > 5) tmp.list.RemoveAt(tmp.list.Count - 1);
        }
        #endregion

        #region 【查询】

        List<CandidateItem> BaseList { get; set; }
         
        public string Input { get; set; }
        public string Roman { get { return CurrentInputItem.RM; } set { CurrentInputItem.RM = value; } }
        public string TC { get { return CurrentInputItem.TC; } set { CurrentInputItem.TC = value; } }

        private string[] sa { get; set; }
        bool show_rm_tc { get; set; }
        int input_type { get; set; }

        #endregion
        int length;
        private void QueryInFile(string input)
        {
            // Resetting length discards the previous query's candidates while keeping the slot
            // objects for reuse.
            length = 0;
            this.show_rm_tc = App.settings.IsShowBothTCAndRM;
            this.input_type = App.settings.InputType;
            // Records are split on '#'. A record without '@' must split on spaces into exactly
            // four parts, giving Input, TC and Roman from the second, third and fourth; any other
            // count stops parsing entirely. A record "x@y" becomes a candidate with RM x and TC y,
            // and records with more '@' are skipped. Example: "0 ab X Y#r1@t1#r2@t2" gives Input
            // "ab", TC "X", Roman "Y" and two candidates.
            var split = input.Split(split_Char);
            foreach (var n in split)
            {
                this.sa = n.Split(word_word_char);
                if (this.sa.Length == 1)
                {
                    var sa0 = this.sa[0].Split(' ');
                    if (sa0.Length != 4) return;
                    this.Input = sa0[1];
                    this.Roman = sa0[3];
                    this.TC = sa0[2];
                }
                else if (this.sa.Length == 2)
                {
                    tmpList[length].RM = this.sa[0];
                    tmpList[length].TC = this.sa[1];
                    tmpList[length].set_content(input_type, show_rm_tc);
                    length++;
                }
            }
        }

        public List<CandidateItem> Query(string ip)
        {
            List<CandidateItem> listModel = new List<CandidateItem>();
            try
            {
                // Parse errors are swallowed; anything parsed before the error is still used, and
                // Input keeps its previous value if no four-part record was read.
                QueryInFile(ip);
            }
            catch { }
            CurrentInputItem.set_content(input_type, show_rm_tc);
            // The current input item is always first in the list.
            listModel.Add(CurrentInputItem);

            if (App.settings.IsTextReplaceOn && TextReplaceDict.ContainsKey(Input))
            {
                TextReplaceItem.Content = TextReplaceDict[Input];
                TextReplaceItem.SetOnContentMode();
                listModel.Add(TextReplaceItem);
            }

            if (RecentlyInputDict.ContainsKey(Input))
            {
                var tmpitem = RecentlyInputDict[Input];
                foreach (var v in tmpitem.list)
                {
                    // History items hold only RM and TC, so they are rendered with the current
                    // display settings on each query.
                    v.set_content(input_type, show_rm_tc);
                }
                listModel.AddRange(tmpitem.list);
            }
            for (int i = 0; i < length; i++)
            {
                listModel.Add(tmpList[i]);
            }
            // Needs at least two items for index 2 to be valid; with exactly two, the marker goes
            // last.
            if (listModel.Count > 1 && App.settings.IsCloudOn) listModel.Insert(2, CloudItem);

            #region 拼音模式
            if (App.settings.IsAllowHanyupinyinAsInput)
            {
                var pinyinItem = new CandidateItem()
                {
                    Content = "匹配拼音中..",
                    RM = "",
                    TC = ""
                };
                // The placeholder is inserted only when index 3 is valid, but the same instance is
                // passed to the presenter with Input either way.
                if (listModel.Count > 2) listModel.Insert(3, pinyinItem);
                App.thesaurusPresenter.SetPinYinCandidate(pinyinItem, Input);
            }
            #endregion
            candidatehashset.Clear();
            needRemoveList.Clear();
            // Removes later items whose RM has already been seen, so earlier positions win; for
            // example, a history entry with the same RM as the current item is dropped. Since the
            // pinyin placeholder's RM is empty, any later item with an empty RM is also removed.
            for(int i=0;i<listModel.Count;)
            {
                var item = listModel[i];
                if (candidatehashset.Contains(item.RM))
                {
                    listModel.RemoveAt(i);
                }
                else
                {
                    candidatehashset.Add(item.RM);
                    i++;
                }
            }
            return listModel.Distinct().ToList();
        }
    }




}
