/*
 * Loads a StarDict dictionary fully into memory: the .ifo metadata, every .idx entry as a headword
 * with offset and size, and the whole .dict (or the gunzipped .dict.dz) as one byte array. Lookups
 * then use memory only. GetExplanation cuts out each matching entry and entry_text turns its
 * fields into HTML. ReLoad reports failure as false and can be called again; Close drops the
 * loaded data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace SelvaVia.dict
{
    /// <summary>
    /// StarDict 词典：读取 .ifo、.idx 和 .dict（或 gzip 压缩的 .dict.dz）
    /// </summary>
    public class StarDict : IDictBase
    {
        public DictTableBase data { get; set; }
        public DictTableBase basedata { get { return data; } }
        public bool isRightDict { get; set; }

        List<KeyValuePair<string, long[]>> entries = new List<KeyValuePair<string, long[]>>();//词条 -> {偏移, 长度}
        byte[] dict_bytes;
        string sametypesequence;

        /// <summary>
        /// The caller's table object itself is kept, so ReLoad writes name, description and
        /// wordcount into it.
        /// </summary>
        public StarDict(DictTableBase table)
        {
            data = table;
            isRightDict = ReLoad();
        }

        /// <summary>
        /// path 为不带扩展名的路径，如 "d/abc" 对应 "d/abc.ifo"
        /// </summary>
        public StarDict(string path) : this(new DictTableBase() { path = path, type = "stardict" })
        {
        }

        public bool ReLoad()
        {
            entries.Clear();
            try
            {
                string[] ifo = File.ReadAllLines(data.path + ".ifo", Encoding.UTF8);
                // The first line must match exactly. An empty .ifo throws on ifo[0], which is
                // caught and gives false.
                if (ifo[0] != "StarDict's dict ifo file")
                    return false;
                // Splits each line at its first '=' and ignores lines without one. "bookname=A=B"
                // gives bookname → "A=B". A repeated key makes ToDictionary throw, so ReLoad
                // returns false.
                var info = ifo.Skip(1).Select(l => l.Split(new[] { '=' }, 2)).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);
                sametypesequence = info.ContainsKey("sametypesequence") ? info["sametypesequence"] : null;
                // Offsets are 8 bytes only when idxoffsetbits is exactly "64".
                int offset_bytes = info.ContainsKey("idxoffsetbits") && info["idxoffsetbits"] == "64" ? 8 : 4;

                byte[] idx = File.ReadAllBytes(data.path + ".idx");
                for (int p = 0; p < idx.Length;)
                {
                    // Each record is a UTF-8 word, a zero byte, a big-endian offset and a 4-byte
                    // size. "cat\0" + 00 00 01 00 + 00 00 00 20 gives ("cat", {256, 32}).
                    int end = Array.IndexOf(idx, (byte)0, p);
                    string word = Encoding.UTF8.GetString(idx, p, end - p);
                    p = end + 1;
                    entries.Add(new KeyValuePair<string, long[]>(word, new[] { Mdx.ReadNum(idx, p, offset_bytes), Mdx.ReadNum(idx, p + offset_bytes, 4) }));
                    p += offset_bytes + 4;
                }

                string dz = data.path + ".dict.dz";
                // .dict.dz is preferred when present. It is read as ordinary gzip, so the whole
                // file is decompressed.
                using (Stream s = File.Exists(dz) ? (Stream)new GZipStream(File.OpenRead(dz), CompressionMode.Decompress) : File.OpenRead(data.path + ".dict"))
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    dict_bytes = ms.ToArray();
                }

                // bookname is required; without it the lookup throws and ReLoad returns false.
                data.name = info["bookname"];
                data.description = info.ContainsKey("description") ? info["description"] : "";
                data.wordcount = entries.Count;
                return true;
            }
            catch (Exception)
            {
                // dict_bytes may still hold earlier data, but with no entries nothing is looked
                // up.
                entries.Clear();
                return false;
            }
        }

        public void Close()
        {
            entries.Clear();
            dict_bytes = null;
        }

        public List<string> GetWords(string input)
        {
            return entries.Select(x => x.Key).Where(x => x.StartsWith(input, StringComparison.OrdinalIgnoreCase)).Distinct().ToList();
        }

        public string GetExplanation(string word)
        {
            // Exact, case-sensitive match; each duplicate headword gives its own text, joined with
            // <hr/>.
            var texts = entries.Where(x => x.Key == word).Select(x => entry_text((int)x.Value[0], (int)x.Value[1])).ToList();
            return texts.Count == 0 ? null : string.Join("<hr/>", texts);
        }

        /// <summary>
        /// 词条数据由若干段组成：小写类型为文本（以 \0 结尾），大写类型为数据（4 字节长度开头）；
        /// 有 sametypesequence 时各段不带类型字母，最后一段也不带结尾或长度
        /// </summary>
        string entry_text(int p, int size)
        {
            int end = p + size;
            List<string> texts = new List<string>();
            for (int i = 0; p < end; i++)
            {
                // With sametypesequence, field i takes its type from that string; otherwise a type
                // letter is read from the data before each field.
                char type = sametypesequence != null ? sametypesequence[i] : (char)dict_bytes[p++];
                // The last field of sametypesequence has no terminator or size and takes the rest
                // of the entry.
                bool last = sametypesequence != null && i == sametypesequence.Length - 1;
                int len;
                if (last)
                    len = end - p;
                else if (char.IsUpper(type))
                {
                    // An uppercase field starts with a 4-byte big-endian size.
                    len = (int)Mdx.ReadNum(dict_bytes, p, 4);
                    p += 4;
                }
                else
                    len = Array.IndexOf(dict_bytes, (byte)0, p, end - p) - p;

                // Only text fields are kept; uppercase data fields are skipped.
                if (char.IsLower(type))
                {
                    string text = Encoding.UTF8.GetString(dict_bytes, p, len);
                    // 'h' is kept as HTML; other text has each "\n" turned into <br/>. Example:
                    // 'm' with "a\nb" gives "a<br/>b".
                    texts.Add(type == 'h' ? text : text.Replace("\n", "<br/>"));
                }
                // Moves past the field, plus its zero terminator for a lowercase field that is not
                // last. sametypesequence "m" with entry "hello" (size 5) reads 5 bytes and stops.
                p += len + (char.IsLower(type) && !last ? 1 : 0);
            }
            return string.Join("<br/>", texts);
        }
    }
}
