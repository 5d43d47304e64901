/*
 * View model behind the candidate-window settings. It offers fixed choice lists for candidate
 * count and font size, builds the font family list from installed fonts each time that list is
 * read, and holds the user's selections, which the settings window passes on when saving. Only
 * SelectIndex_MaxCountList raises a change notification; the other selection properties are plain
 * auto-properties.
 */
using System.Collections.Generic;
using System.Drawing.Text;
using System.Text.RegularExpressions;
using MessageBox = MahApps.Metro.Controls.Dialogs.MessageDialog;
namespace SelvaVia
{
    public class SetsData : ViewModel
    {
        List<int> MaxCountlistitem = new List<int>() { 5, 6, 7, 8, 9, 10 };
        public List<int> MaxCountListItem
        {
            get { return MaxCountlistitem; }
        }

        List<int> fontSizelistitem = new List<int>() { 10,12, 13, 14, 15, 16, 17 };
        public List<int> FontSizelistitem
        {
            get { return fontSizelistitem; }
        }
        public List<string> FontFmlList
        {
            // Recomputed on every get, so each binding read enumerates the installed fonts again.
            get { return getSysFontFmlList(); }
        }
        private int selectIndex_MaxCountList;
        public int SelectIndex_MaxCountList
        {
            get { return selectIndex_MaxCountList; }
            set { selectIndex_MaxCountList = value; this.Notify("SelectIndex_MaxCountList"); }
        }

        public int SelectIndex_FontSizelist { get; set; }

        public int SelectItem_FontSize { get; set; }
        public string SelectItem_FontFml { get; set; }
        public int SelectItem_ItemCount { get; set; }

        private List<string> getSysFontFmlList()
        {
            System.Drawing.FontFamily[] fml;
            using (var installedFonts = new InstalledFontCollection())
                fml = installedFonts.Families;
            var res = new List<string>();
            foreach(var fm in fml)
            {
                if (!isHasChzn_C(fm.Name))
                    res.Add(fm.Name);
            }
            return res;
        }

        public bool isHasChzn_C(string str)
        {
            // A new Regex is built on each call; IsMatch is true if at least one character of str
            // is in the range, so a name that is mostly Latin letters but has one such character
            // still matches.
            Regex regex = new Regex("[\u4e00-\u9fa5]");
            return regex.IsMatch(str);
        }
    }
}
