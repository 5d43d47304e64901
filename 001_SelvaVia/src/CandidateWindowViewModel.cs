/*
 * Runs the candidate window during input. StartInput queries App.thesaurus, keeps the full result
 * in CandidateList and shows one page of it in CurrentList; the page number is in index and the
 * highlighted row in CurrentSelection. ChangeRange moves between pages or rows.
 * SelectCandidateItemByIndex turns a number into a choice, records it with App.thesaurus and sends
 * its text through App.FBSV. After EndInput, or before any list exists, numbers are sent as plain
 * text instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Forms;
using SelvaVia.resource;
namespace SelvaVia
{
    public class CandidateWindowViewModel : ViewModel
    {
        public List<CandidateItem> CandidateList { get; set; }
        string ip;
        public AppSettings appSetting {get {return App.settings;}}
        public CandidateWindowViewModel()
        {
            init_hanyupinyin();
        }

        public string InputText
        {
            get { return ip; }
            set
            {
                ip = value;
                Notify("InputText");
            }
        }
        public string RM { get; set; }
        public string TC { get; set; }
        #region hanyupinyin
        /// <summary>
        /// Each row is a base vowel followed by its four tone-marked forms, and column 0 is what
        /// index_hanyupinyin matches.
        /// </summary>
        private char[,] han_yu_pin_yin = new char[,]{
            {'a','ā','á','ǎ','à'},
            {'o','ō','ó','ǒ','ò'},
            {'e','ē','é','ě','è'},
            {'i','ī','í','ǐ','ì'},
            {'u','ū','ú','ǔ','ù'},
            {'v','ǖ','ǘ','ǚ','ǜ'}
        };
        private List<List<CandidateItem>> han_yu_pin_yin_list = new List<List<CandidateItem>>();
        #endregion
        void updateCandidateList(List<CandidateItem> l)
        {
            CandidateList = l;
            Notify("CandidateList");
        }
        int LastPageIndex { get; set; }
        /// <summary>
        /// Pages run from 0 to LastPageIndex. Every page but the last takes exactly `length` items, and
        /// the last takes the remainder. For example, 12 items with length 5 give pages of 5, 5 and
        /// 2. Items are renumbered from 1 on each page to match the number keys.
        /// </summary>
        public void RefreshCurrentList()
        {
            if (CandidateList == null)
            {
                return;
            }
            if (index != LastPageIndex)
            {
                CurrentList = CandidateList.GetRange(index * length, length);
            }
            else
            {
                CurrentList = CandidateList.GetRange(index * length, CandidateList.Count - (index * length));
            }
            int i = 1;
            foreach (var v in CurrentList)
            {
                v.Index = i++;
            }
            Notify("CurrentList");
            App.cw.SelectZero(CurrentList[0]);
        }
        /// <summary>
        /// The list must be replaced before LastPageIndex is computed and before the page index is
        /// reset. CurrentSelection is set last so it is clamped against the new page.
        /// </summary>
        public void StartInput(String ip)
        {
            isEndInput = false;
            updateCandidateList(App.thesaurus.Query(ip));
            InputText = App.thesaurus.Input;
            // Subtracting one keeps an exact multiple from producing an empty page. For example,
            // 10 items with length 5 give (10 − 1) / 5 = 1, so there are pages 0 and 1. An empty
            // list gives 0.
            LastPageIndex = (CandidateList.Count - 1) / length;
            index = 0;
            RefreshCurrentList();
            CurrentSelection = 0;
        }
        public void EndInput()
        {
            // Input is marked finished before the window hides, so later numbers are sent as text
            // instead of choosing from the old list.
            isEndInput = true;
            App.cw.HideWin();
        }
        const char Input_Begin_Char = '\x1E';
        const char Input_End_Char = '\x1F';
        const char ime_input_char = '\xDA';

        #region hanyupinyin
        /// <summary>
        /// Returns the row whose base vowel equals c, or -1. Toned forms such as 'á' are not in
        /// column 0 and give -1.
        /// </summary>
        int index_hanyupinyin(char c)
        {
            for (int i = 0; i < 6; i++)
            {
                if (han_yu_pin_yin[i, 0] == c)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Each row becomes five items numbered 1 to 5 in column order, with Content, RM and TC all
        /// set to the same character.
        /// </summary>
        void init_hanyupinyin()
        {
            for (int i = 0; i < 6; i++)
            {
                List<CandidateItem> items = new List<CandidateItem> { };
                for (int j = 0; j < 5; j++)
                {
                    char c = han_yu_pin_yin[i, j];
                    CandidateItem item = new CandidateItem { Content = "" + c, RM = "" + c, TC = "" + c ,Index=j+1};
                    items.Add(item);
                }
                han_yu_pin_yin_list.Add(items);
            }
        }
        /// <summary>
        /// Only a single base vowel yields a list, and it is the shared prebuilt list rather than a
        /// copy; for example, "e" returns row 2. Longer, blank or unmatched input gives null.
        /// </summary>
        List<CandidateItem> get_hanyupinyin_list()
        {
            if (string.IsNullOrWhiteSpace(InputText))
                return null;
            if(InputText.Length==1)
            {
                int s = index_hanyupinyin(InputText[0]);
                if (s == -1)
                {
                    return null;
                }
                else
                {
                    return han_yu_pin_yin_list[s];
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Sends one space keystroke and waits until it is processed; the item argument is not
        /// read.
        /// </summary>
        public void SelectItem(CandidateItem i)
        {
            SendKeys.SendWait(" ");
        }
        public AppSettings settings { get { return App.settings; } }
        /// <summary>
        /// Replaces only the shown page, leaving CandidateList, index and LastPageIndex unchanged.
        /// A null list changes nothing, and any exception is swallowed.
        /// </summary>
        public void ShowHanYuPinYin()
        {
            try
            {
                var l = App.get_iast_extend_list(InputText);
                if (l == null) return;
                int i = 1;
                CurrentList = l;
                foreach (var v in CurrentList)
                {
                    v.Index = i++;
                }
                Notify("CurrentList"); 
                App.cw.SelectZero(CurrentList[0]);
            }
            catch
            {

            }
        }
        char[] tiancheng_number = new char[] { '०', '१', '२', '३', '४', '५', '६', '७', '८', '९' };
        /// <summary>
        /// With InputType 1, each decimal digit is replaced by the matching tiancheng_number entry,
        /// so 10 becomes entries 1 then 0; otherwise plain digits are returned. Values above 10 or
        /// below 0 give an empty string.
        /// </summary>
        string number_to_input(int i)
        {
            if (i > 10|| i < 0)
                return "";
            string ret = "";
            if (App.settings.InputType == 1)
            {
                ret += string.Concat(i.ToString().Select(c => tiancheng_number[c - '0']));
            }
            else
            {
                ret = ret + i;
            }
            return ret;
        }
        /// <summary>
        /// Number 11 means the highlighted row: with CurrentSelection 2 it becomes 3 and picks
        /// CurrentList[2]. Numbers outside 1 to the page's count are sent as decimal text. Without
        /// an active list, numbers go through number_to_input, and 11 becomes a space.
        /// </summary>
        public void SelectCandidateItemByIndex(int i)
        {
            if (isEndInput || CurrentList == null)
            {
                if (i == 11)
                {
                    sendInput(" ");
                    return;
                }
                sendInput(number_to_input(i));
                return;
            }
            if (i == 11)
                i = CurrentSelection + 1;
            if (i > CurrentList.Count)
            {
                sendInput(i + "");
                return;
            }
            else if (i <= 0)
            {
                sendInput(i + "");
                return;
            }
            i = i - 1;
            var item = CurrentList[i];
            sendInput(item);
        }
        /// <summary>
        /// The choice is recorded before its text is sent, and the indexer picks TC for input type
        /// 1 and RM otherwise.
        /// </summary>
        void sendInput(CandidateItem item)
        {
            App.thesaurus.InputItem(InputText, item);
            sendInput(item[App.settings.InputType]);
        }
        void sendInput(string input)
        {
            App.FBSV.SendSpecialStr(input);
        }
        bool isEndInput;
        public int index { get; set; }
        int cs;
        public int CurrentSelection
        {
            get
            {
                return cs;
            }
            // Clamps the value to 0 through CurrentList.Count − 1; with five items, −1 becomes 0
            // and 7 becomes 4. If CurrentList is null, the exception is swallowed and the raw
            // value stays.
            set
            {
                cs = value;
                try
                {
                    if (cs < 0)
                    {
                        cs = 0;
                    }
                    if (cs >= CurrentList.Count)
                    {
                        cs = CurrentList.Count - 1;
                    }

                }
                catch
                {
                }
                Notify("CurrentSelection");
            }
        }
        public int length
        {
            get
            {
                return App.settings.CandidateListWordCount;
            }
        }
        public List<CandidateItem> CurrentList { get; set; }
        public bool IsInFirstRange
        {
            get
            {
                return index == 0;
            }
        }
        public bool IsInLastRange
        {
            get
            {
                return index == LastPageIndex;
            }
        }
        /// <summary>
        /// Codes 38 and 40 step the page back or forward. A step past either end is clamped back
        /// and the page is not rebuilt; for example, 38 on page 0 gives −1 and then 0. Codes 37 and
        /// 39 move the row through the clamping CurrentSelection setter.
        /// </summary>
        public void ChangeRange(int i)
        {
            if (i == 38 || i == 40)
            {
                if (i == 38)
                {
                    index--;
                }
                else
                {
                    index++;
                }
                if (index < 0 || index > LastPageIndex)
                {
                    if (index < 0)
                    {
                        index = 0;
                    }
                    if (index > LastPageIndex)
                    {
                        index = LastPageIndex;
                    }
                }
                else
                {
                    RefreshCurrentList();
                }
            }
            if (i == 37 || i == 39)
            {
                if (i == 37)
                {
                    CurrentSelection--;
                }
                else
                {
                    CurrentSelection++;
                }
            }
            Notify("CurrentSelection");
        }
    }
}
