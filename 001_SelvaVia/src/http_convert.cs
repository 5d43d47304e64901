/*
 * Plain data classes with public get/set properties, holding a language, a category name and a
 * nested record of three keys.
 */
namespace SelvaVia
{
    public class http_convert_key
    {
        public string key1 { get; set; }
        public string key2 { get; set; }
        public string key3 { get; set; }
    }

    public class http_convert
    {
        public string language { get; set; }
        public string catogaryName { get; set; }
        public http_convert_key keyList { get; set; }
    }
}
