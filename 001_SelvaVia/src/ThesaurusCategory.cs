/*
 * Describes one word library as a JSON-serializable view model. Because of OptIn, only members
 * marked [JsonProperty] are read or written, so the computed IsLocalStr never appears in JSON.
 * Setting IsLocal raises a change notice for IsLocalStr, so a bound label follows the flag.
 */
using Newtonsoft.Json;
using System.Windows;

namespace SelvaVia
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ThesaurusCategory:ViewModel
    {
        [JsonProperty]
        public string thesaName { get; set; }
        [JsonProperty]
        public string thesaBrief { get; set; }
        [JsonProperty]
        public string thesaLanguage { get; set; }
        [JsonProperty]
        public string thesaPic { get; set; }
        [JsonProperty]
        public string thesaID { get; set; }
        [JsonProperty]
        public int language { get; set; }
        [JsonProperty]
        public string filename { get; set; }
        [JsonProperty]
        public string updateTimespan { get; set; }

        private bool isprivate = false;


        [JsonProperty]
        public bool IsPrivate
        {
            get { return isprivate; }
            // Unlike IsLocal, this setter raises no change notice, so bound views will not refresh
            // when it changes.
            set { isprivate = value; }
        }

        private bool isLocal = false;

        [JsonProperty]
        public bool IsLocal
        {
            get { return isLocal; }
            set
            {
                isLocal = value;
                // Notifies IsLocalStr because that text is derived from this flag; Notify comes
                // from the ViewModel base.
                Notify("IsLocalStr");
            }
        }
        public string IsLocalStr
        {
            get
            {
                // When not local it shows 下载; when local it shows 移除.
                return IsLocal == false ? "下载" : "移除";
            }
        }

        [JsonProperty]
        public string ImgLocalPath { get; set; }
        [JsonProperty]
        public string image { get;set; }
    }
}
