/*
 * One word-library entry with two forms, an explanation, pinyin, a tag and an integer modify type.
 */
using Newtonsoft.Json;

namespace SelvaVia
{
    public class ThesaurusItem
    {
        public string entry1 { get; set; }
        public string entry2 { get; set; }
        public string explain { get; set; }
        public string pinyin { get; set; }
        public string tag { get; set; }
        public int modifyType { get; set; }

        /// <summary>
        /// TC and RM have no storage of their own: they read and write entry1 and entry2.
        /// </summary>
        public string TC { get { return entry1; } set { entry1 = value; } }
        public string RM { get { return entry2; } set { entry2 = value; } }
    }
}
