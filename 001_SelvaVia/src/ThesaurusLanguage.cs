using Newtonsoft.Json;

namespace SelvaVia
{
    /// <summary>
    /// Id and display name of a word library language.
    /// </summary>
    public class ThesaurusLanguage
    {
        public int id { get; set; }
        public string Name { get; set; }
    }
}

namespace SelvaVia
{
    /// <summary>
    /// Language of a word library, in the order of ThesaurusPresenter's language 0/1 lists.
    /// </summary>
    public enum ThesaurusLanguageEnum
    {
        梵语 = 0,
        巴利语 = 1
    }
}
