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
