/*
 * Holds one candidate in two forms, RM and TC, which are the members marked for serialization, and
 * builds the display Content from them. The indexer returns TC for 1 and RM for any other value,
 * which matches the InputType numbering. The parameterless set_content reads App.settings to
 * decide the order and whether both forms appear.
 */
using Newtonsoft.Json;

namespace SelvaVia
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CandidateItem : ViewModel
    {
        [JsonProperty]
        public string RM { get; set; }
        [JsonProperty]
        public string TC { get; set; }
        public string this[int index]
        {
            get
            {
                if (index == 1)
                {
                    return TC;
                }
                return RM;
            }
        }
        string content;
        int index;
        public string Content { get { return content; } set { content = value; Notify("Content"); } }
        public int Index { get { return index; } set { index = value; Notify("Index"); } }
        private const string divide = @"   ";
        public void set_content(int InputType)
        {
            // With InputType 0 the result is RM, three spaces, then TC; with any other value TC
            // comes first.
            this.Content = InputType==0? this.RM + divide + this.TC : this.TC + divide + this.RM;
        }
        public void set_content()
        {
            set_content(App.settings.InputType, App.settings.IsShowBothTCAndRM);
        }
        public void set_content(int InputType, bool isShowBoth)
        {
            if (isShowBoth)
            {
                set_content(InputType);
            }
            else
            {
                Content = InputType == 0 ? this.RM : this.TC;
            }
        }
        /// <summary>
        /// Copies Content into both forms, so the indexer returns the same text whatever the input
        /// type is.
        /// </summary>
        public void SetOnContentMode()
        {
            TC = RM = content;
        }
    }
}
