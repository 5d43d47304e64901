namespace SelvaVia.dict
{
    /// <summary>
    /// 一本词典在 DictSettings 中保存的信息，也是词典列表中显示的一行
    /// </summary>
    public class DictTableBase : ViewModel
    {
        public string name { get; set; }

        /// <summary>
        /// "mdx" 或 "stardict"
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// mdx 为文件路径；StarDict 为不带 ".ifo" 的路径
        /// </summary>
        public string path { get; set; }

        public string description { get; set; }

        public int wordcount { get; set; }

        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; Notify("IsSelected"); }
        }

        bool isLoaded = true;
        public bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; Notify("IsLoaded"); }
        }
    }
}
