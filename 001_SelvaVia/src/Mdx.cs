/*
 * Reads an MDict .mdx file into an in-memory list of headwords, each paired with an offset into
 * the record blocks as if they were all decompressed and joined end to end, and keeps each record
 * block's two sizes. ReLoad parses the UTF-16 XML header, then the key section (block info,
 * decrypted if needed, then each key block), then the table of record block sizes, noting where
 * the record blocks begin. The file is closed after loading. GetExplanation reopens the file on
 * each call and decompresses only the one block that holds the record. Integers are read
 * big-endian, and any read or parse error makes ReLoad return false.
 */
using Ionic.Zlib;
using Org.BouncyCastle.Crypto.Digests;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SelvaVia.dict
{
    /// <summary>
    /// MDict 2.0 的 .mdx 词典。块为不压缩或 zlib；LZO 块和加密的记录读不了，这样的文件 IsGetInfo 为 false
    /// </summary>
    public class Mdx : IDictBase
    {
        public DictTableBase data { get; set; }
        public DictTableBase basedata { get { return data; } set { data = value; } }
        public bool IsGetInfo { get; set; }

        Dictionary<string, string> header = new Dictionary<string, string>();
        Encoding encoding;
        List<KeyValuePair<string, long>> keys = new List<KeyValuePair<string, long>>();//词条 -> 解压后记录中的偏移
        List<long[]> record_blocks = new List<long[]>();//{压缩长度, 解压长度}
        long record_start;

        /// <summary>
        /// Loads at once. A bad file leaves IsGetInfo false and an empty word list; no exception is
        /// thrown.
        /// </summary>
        public Mdx(string path)
        {
            data = new DictTableBase() { path = path, type = "mdx" };
            IsGetInfo = ReLoad();
        }

        /// <summary>
        /// 打开保存的词典，isRead 为读取成功
        /// </summary>
        public static Mdx GetMdx(DictTableBase table, ref bool isRead)
        {
            // Only table.path is used. The result carries a new DictTableBase, so name,
            // description and wordcount come from the file, and table's IsSelected is not copied.
            Mdx mdx = new Mdx(table.path);
            isRead = mdx.IsGetInfo;
            return mdx;
        }

        string attr(string name)
        {
            return header.ContainsKey(name) ? header[name] : "";
        }

        public bool ReLoad()
        {
            // Both lists are emptied first, so a reload replaces the old entries and does not
            // append to them.
            keys.Clear();
            record_blocks.Clear();
            try
            {
                using (FileStream fs = File.OpenRead(data.path))
                {
                    //头：UTF-16 的 XML
                    string xml = Encoding.Unicode.GetString(read(fs, (int)num(fs, 4)));
                    // The 4 bytes after the header are read and dropped.
                    read(fs, 4);//adler32
                    header.Clear();
                    // Takes each name="value" pair from the XML, HTML-decoding the value; a
                    // repeated name keeps its last value. Example: Title="A &amp; B" stores "A &
                    // B".
                    foreach (Match m in Regex.Matches(xml, "(\\w+)=\"(.*?)\"", RegexOptions.Singleline))
                        header[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
                    // Encrypted may be a number or "Yes". "2" gives 2, "Yes" gives 1, and "No" or
                    // a missing attribute gives 0. Bit 1 marks encrypted records and bit 2 an
                    // encrypted key block info.
                    int encrypted = int.TryParse(attr("Encrypted"), out int e) ? e : attr("Encrypted") == "Yes" ? 1 : 0;
                    // A missing or unparsable GeneratedByEngineVersion throws here, which the
                    // catch turns into false.
                    if (double.Parse(attr("GeneratedByEngineVersion"), CultureInfo.InvariantCulture) < 2 || (encrypted & 1) != 0)
                        return false;
                    string enc = attr("Encoding");
                    // A missing Encoding means UTF-8, and any "UTF-16..." name means little-endian
                    // UTF-16. Any other name goes to GetEncoding, and a name it rejects makes
                    // ReLoad return false.
                    encoding = enc == "" ? Encoding.UTF8 : enc.StartsWith("UTF-16") ? Encoding.Unicode : Encoding.GetEncoding(enc);
                    // Width in bytes of one character unit, used both for headword lengths and for
                    // the zero terminator.
                    int unit = enc.StartsWith("UTF-16") ? 2 : 1;

                    //词条部分：块数、词条数、块信息解压长度、块信息长度、块总长、adler32
                    long key_block_count = num(fs, 8);
                    // Skips the 8-byte entry count and the 8-byte decompressed size of the block
                    // info.
                    read(fs, 16);
                    int info_size = (int)num(fs, 8);
                    int key_size = (int)num(fs, 8);
                    // Drops the 4-byte checksum of the numbers above.
                    read(fs, 4);
                    byte[] info = read(fs, info_size);
                    byte[] key_data = read(fs, key_size);
                    // Decrypting must come before unpack. Bytes 0 to 7 (the compression type and
                    // checksum) stay readable, and the checksum bytes feed the key.
                    if ((encrypted & 2) != 0)
                        decrypt(info);
                    info = unpack(info, 0, info.Length);
                    // p walks the decompressed block info; q walks the concatenated compressed key
                    // blocks.
                    int p = 0, q = 0;
                    for (long i = 0; i < key_block_count; i++)
                    {
                        //块信息：词条数、首词条、末词条、压缩长度、解压长度
                        p += 8;
                        // Skips the first headword: its 2-byte length, then length + 1 units
                        // including the terminator. A 5-character headword takes 2 + 6 = 8 bytes
                        // in UTF-8 and 2 + 12 = 14 in UTF-16.
                        p += ((int)ReadNum(info, p, 2) + 1) * unit + 2;
                        // Skips the last headword the same way.
                        p += ((int)ReadNum(info, p, 2) + 1) * unit + 2;
                        int size = (int)ReadNum(info, p, 8);
                        // Skips both 8-byte sizes. Only the compressed size is needed, to cut this
                        // block out of key_data.
                        p += 16;
                        byte[] block = unpack(key_data, q, size);
                        q += size;
                        //块内：8 字节记录偏移 + 以 0 结尾的词条
                        for (int b = 0; b < block.Length;)
                        {
                            // Scans from the text start in steps of unit, so in UTF-16 a zero high
                            // byte inside a character is not taken as the terminator. A terminator
                            // needs a whole zero unit.
                            int end = b + 8;
                            while (block[end] != 0 || block[end + unit - 1] != 0)
                                end += unit;
                            // Keys keep file order. GetExplanation relies on this, taking the next
                            // key's offset as the end of the current record.
                            keys.Add(new KeyValuePair<string, long>(encoding.GetString(block, b + 8, end - b - 8), ReadNum(block, b, 8)));
                            // The next key starts right after the terminator.
                            b = end + unit;
                        }
                    }

                    //记录部分：块数、词条数、块信息长度、块总长，再是各块的压缩长度和解压长度
                    long record_block_count = num(fs, 8);
                    // Skips the entry count, block info length and total length, three 8-byte
                    // numbers.
                    read(fs, 24);
                    for (long i = 0; i < record_block_count; i++)
                        record_blocks.Add(new[] { num(fs, 8), num(fs, 8) });
                    // The first record block starts right after the size table; record adds each
                    // block's compressed size to this position.
                    record_start = fs.Position;
                    // Reads the compression type of the first record block, so an LZO file fails
                    // at load time. The throw lands in the catch and gives false.
                    if (read(fs, 1)[0] == 1)//LZO
                        throw new NotSupportedException("LZO");
                }
                // Without a Title, the file name is used; "d/abc.mdx" gives "abc".
                data.name = attr("Title") == "" ? Path.GetFileNameWithoutExtension(data.path) : attr("Title");
                data.description = attr("Description");
                data.wordcount = keys.Count;
                return true;
            }
            catch (Exception)
            {
                // Only keys are cleared here, so GetWords and GetExplanation find nothing.
                // record_blocks and header may keep partial contents.
                keys.Clear();
                return false;
            }
        }

        public void Close()
        {
            // ReLoad can fill both lists again afterwards.
            keys.Clear();
            record_blocks.Clear();
        }

        public List<string> GetWords(string input)
        {
            // Linear scan over all keys in file order, returning each match once. An empty input
            // matches every headword.
            return keys.Select(x => x.Key).Where(x => x.StartsWith(input, StringComparison.OrdinalIgnoreCase)).Distinct().ToList();
        }

        public string GetExplanation(string word)
        {
            List<string> texts = new List<string>();
            // The match is exact and case-sensitive, and each duplicate headword adds its own
            // record.
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].Key == word)
                    texts.Add(record(keys[i].Value, i + 1 < keys.Count ? keys[i + 1].Value : long.MaxValue));
            }
            // Several records are joined with <hr/>.
            return texts.Count == 0 ? null : string.Join("<hr/>", texts);
        }

        /// <summary>
        /// 记录在所有记录块解压后连起来的数据中，从 start 到下一词条的偏移 end
        /// </summary>
        string record(long start, long end)
        {
            // comp is the file position of the current compressed block, and decomp is that
            // block's start in the joined decompressed data. Blocks {100,400} and {80,300} with
            // start 550: the second block matches (550 < 700), 80 bytes are read at record_start +
            // 100, and from = 150.
            long comp = record_start, decomp = 0;
            foreach (long[] block in record_blocks)
            {
                if (start < decomp + block[1])
                {
                    byte[] bytes;
                    using (FileStream fs = File.OpenRead(data.path))
                    {
                        fs.Position = comp;
                        bytes = unpack(read(fs, (int)block[0]), 0, (int)block[0]);
                    }
                    int from = (int)(start - decomp);
                    // The end is clipped to this block's length, so long.MaxValue for the last key
                    // works, and a record is never read past its block.
                    int to = (int)Math.Min(end - decomp, bytes.Length);
                    // Drops the trailing zero terminator of the record text.
                    return encoding.GetString(bytes, from, to - from).TrimEnd('\0');
                }
                comp += block[0];
                decomp += block[1];
            }
            // null when start lies beyond every block.
            return null;
        }

        /// <summary>
        /// 词典旁的样式表（头中 StyleSheet 所指的 .css 或与 .mdx 同名的 .css），返回可加在 HTML 头中的 style
        /// </summary>
        public string GetCss()
        {
            // StyleSheet is used only when it ends with ".css" (case-sensitive), taken relative to
            // the .mdx folder.
            string named = attr("StyleSheet").EndsWith(".css") ? Path.Combine(Path.GetDirectoryName(data.path), attr("StyleSheet")) : "";
            // The named file wins over the same-name .css. The file text is inserted without any
            // changes.
            foreach (string css in new[] { named, Path.ChangeExtension(data.path, ".css") })
            {
                if (File.Exists(css))
                    return "<style>" + File.ReadAllText(css) + "</style>";
            }
            return "";
        }

        /// <summary>
        /// 块：4 字节压缩类型（0 不压缩，1 LZO，2 zlib）、4 字节 adler32、数据
        /// </summary>
        static byte[] unpack(byte[] src, int at, int size)
        {
            // The first 8 bytes are type and checksum. The checksum is not compared, and a size
            // under 8 throws.
            byte[] body = new byte[size - 8];
            Array.Copy(src, at + 8, body, 0, size - 8);
            // Type 0 returns the body as is and 2 inflates it with zlib; any other type throws.
            return src[at] == 0 ? body : src[at] == 2 ? ZlibStream.UncompressBuffer(body) : throw new NotSupportedException("LZO");
        }

        /// <summary>
        /// 加密的块信息：密钥为 RIPEMD-128(块的第 4-8 字节 + 0x3695 小端)，从第 8 字节起解密
        /// </summary>
        static void decrypt(byte[] b)
        {
            RipeMD128Digest md = new RipeMD128Digest();
            byte[] key = new byte[16];
            md.BlockUpdate(b, 4, 4);
            // 0x3695 as 4 little-endian bytes, hashed after bytes 4 to 7 of the block.
            md.BlockUpdate(new byte[] { 0x95, 0x36, 0, 0 }, 0, 4);
            md.DoFinal(key, 0);
            byte previous = 0x36;
            for (int i = 0; i < b.Length - 8; i++)
            {
                byte c = b[i + 8];
                // Swaps the byte's nibbles, then XORs the previous ciphertext byte, the low byte
                // of i and a key byte. Example: c = 0x12 and previous 0x36 at i = 0 give 0x21 ^
                // 0x36 = 0x17, then ^ key[0].
                b[i + 8] = (byte)((c >> 4 | c << 4) ^ previous ^ i ^ key[i % 16]);
                previous = c;
            }
        }

        static byte[] read(Stream s, int n)
        {
            byte[] b = new byte[n];
            // A short read throws EndOfStreamException, which ReLoad catches.
            if (s.Read(b, 0, n) != n)
                throw new EndOfStreamException();
            return b;
        }

        static long num(Stream s, int n)
        {
            return ReadNum(read(s, n), 0, n);
        }

        /// <summary>
        /// 大端整数
        /// </summary>
        internal static long ReadNum(byte[] b, int p, int n)
        {
            long v = 0;
            for (int i = 0; i < n; i++)
                v = v << 8 | b[p + i];
            return v;
        }
    }
}
