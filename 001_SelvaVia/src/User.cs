/*
 * A user profile that Json.NET reads and writes only through the properties marked JsonProperty,
 * so DisplayName and UserName are never serialized. Setting phone_number also builds the masked
 * DisplayName.
 */
using Newtonsoft.Json;

namespace SelvaVia
{
    [JsonObject(MemberSerialization.OptIn)]
    public class User
    {
        [JsonProperty]
        public string identifies { get; set; }
        [JsonProperty]
        public string certificate { get; set; }
        [JsonProperty]
        public string avatar { get; set; }

        private string phone;
        [JsonProperty]

        public string phone_number {
            get
            {
                return phone;
            }
            // Masks the middle digits: "12345678901" becomes "123●●●●8901". Shorter or null values
            // throw in Substring, and the catch leaves DisplayName unchanged.
            set
            {
                phone = value;
                try
                {
                    DisplayName = phone_number.Substring(0, 3) + "●●●●" + phone_number.Substring(7, 4);
                }
                catch { }
            }
        }

        public string DisplayName { get; set; }

        [JsonProperty]
        public string information { get; set; }
        [JsonProperty]
        public string number { get; set; }

        public string UserName { get; set; }

    }
}
