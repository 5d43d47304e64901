/*
 * Builds tiny StarDict and MDict files in a temporary folder from the three entries below, opens
 * them with StarDict and Mdx, and checks names, prefix lookup, explanations, the CSS file beside
 * the .mdx and refusal of damaged input. Both writers lay out every byte themselves, so a change
 * to the layout a reader expects must be mirrored here. xUnit builds a new instance for each test
 * case, so each case gets its own folder, which Dispose deletes.
 */
using Ionic.Zlib;
using Org.BouncyCastle.Crypto.Digests;
using SelvaVia.dict;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SelvaVia.Tests
{
    public class DictReaderTests : IDisposable
    {
        readonly string dir = Directory.CreateTempSubdirectory("dict").FullName;

        /// <summary>
        /// Kept sorted. Two words share "dh", and "dhātu" holds a two-byte UTF-8 letter, so every
        /// length and offset below counts bytes.
        /// </summary>
        static readonly string[][] entries = { new[] { "buddha", "awakened" }, new[] { "dharma", "<b>law</b>\nrule" }, new[] { "dhātu", "element" } };

        public void Dispose() => Directory.Delete(dir, true);

        static byte[] Cat(params byte[][] parts) => parts.SelectMany(x => x).ToArray();

        /// <summary>
        /// Takes the low n bytes of v, most significant first: BE(258, 2) gives 01 02.
        /// </summary>
        static byte[] BE(long v, int n) => Enumerable.Range(0, n).Select(i => (byte)(v >> (8 * (n - 1 - i)))).ToArray();

        static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s);

        static void WriteStarDict(string basePath)
        {
            var dict = new MemoryStream();
            var idx = new List<byte>();
            foreach (var e in entries)
            {
                // Each .idx entry is the word, a zero byte, then the 4-byte offset and length of
                // its text in the .dict data: buddha 0/8, dharma 8/15, dhātu 23/7.
                idx.AddRange(Cat(Utf8(e[0]), new byte[1], BE(dict.Length, 4), BE(Utf8(e[1]).Length, 4)));
                dict.Write(Utf8(e[1]));
            }
            File.WriteAllText(basePath + ".ifo", "StarDict's dict ifo file\nversion=2.4.2\nbookname=Test SD\nwordcount=3\nsametypesequence=m\n");
            File.WriteAllBytes(basePath + ".idx", idx.ToArray());
            using (var gz = new System.IO.Compression.GZipStream(File.Create(basePath + ".dict.dz"), System.IO.Compression.CompressionLevel.Optimal))
                dict.WriteTo(gz);
        }

        // MDict block: type (0 none, 1 LZO, 2 zlib), checksum, data
        static byte[] Block(byte[] data, byte type) => Cat(new byte[] { type, 0, 0, 0, 1, 2, 3, 4 }, type == 2 ? ZlibStream.CompressBuffer(data) : data);

        // One key block, one record block per entry; key info always zlib, encrypted when encrypted == "2"
        static void WriteMdx(string path, byte type, string encrypted)
        {
            // Each key entry is an 8-byte record offset, the word and a zero byte. Offsets add one
            // per earlier record for its trailing zero, giving 0, 9 and 25.
            byte[] keyData = Cat(entries.Select((e, i) => Cat(BE(entries.Take(i).Sum(x => Utf8(x[1]).Length + 1), 8), Utf8(e[0]), new byte[1])).ToArray());
            byte[] keys = Block(keyData, type);
            byte[] first = Utf8(entries[0][0]), last = Utf8(entries[2][0]);
            // The key-block info holds the entry count, the first and last word with 2-byte
            // lengths and zero bytes, then the stored and unpacked key block sizes. It is always
            // zlib.
            byte[] info = Block(Cat(BE(3, 8), BE(first.Length, 2), first, new byte[1], BE(last.Length, 2), last, new byte[1], BE(keys.Length, 8), BE(keyData.Length, 8)), 2);
            // Scrambles the info after its 8-byte head. The key is the RIPEMD-128 digest of the
            // head's checksum bytes plus four fixed bytes. Each byte is XORed with the previous
            // output byte, its index and a key byte, then has its nibbles swapped.
            if (encrypted == "2")
            {
                var md = new RipeMD128Digest();
                byte[] key = new byte[16];
                md.BlockUpdate(Cat(info.Skip(4).Take(4).ToArray(), new byte[] { 0x95, 0x36, 0, 0 }), 0, 8);
                md.DoFinal(key, 0);
                byte previous = 0x36;
                for (int i = 0; i < info.Length - 8; i++)
                {
                    byte t = (byte)(info[i + 8] ^ previous ^ i ^ key[i % 16]);
                    previous = info[i + 8] = (byte)(t >> 4 | t << 4);
                }
            }
            var records = entries.Select(e => Cat(Utf8(e[1]), new byte[1])).ToArray();
            var blocks = records.Select(r => Block(r, type)).ToArray();
            byte[] h = Encoding.Unicode.GetBytes($"<Dictionary GeneratedByEngineVersion=\"2.0\" Encrypted=\"{encrypted}\" Encoding=\"UTF-8\" Title=\"Test MDX\" Description=\"a &lt;test&gt;\"/>\r\n\0");
            // The file holds the header length, the header and a checksum. The key section follows
            // with 1 block, 3 entries, sizes, a checksum, the info and the keys. Last comes the
            // record section with 3 blocks, 3 entries, a 48-byte index (two 8-byte sizes per
            // block), the total size, the index and the blocks.
            File.WriteAllBytes(path, Cat(BE(h.Length, 4), h, new byte[4],
                BE(1, 8), BE(3, 8), BE(0, 8), BE(info.Length, 8), BE(keys.Length, 8), new byte[4], info, keys,
                BE(3, 8), BE(3, 8), BE(48, 8), BE(blocks.Sum(b => b.Length), 8),
                Cat(blocks.Select((b, i) => Cat(BE(b.Length, 8), BE(records[i].Length, 8))).ToArray()), Cat(blocks)));
        }

        [Fact]
        public void StarDictFindsWordsByPrefixAndTheirText()
        {
            WriteStarDict(Path.Combine(dir, "sd"));
            var sd = new StarDict(Path.Combine(dir, "sd"));

            Assert.True(sd.isRightDict);
            Assert.Equal("Test SD", sd.data.name);
            Assert.Equal(new[] { "dharma", "dhātu" }, sd.GetWords("DH"));
            // StarDict turns the newline into <br/>; the Mdx test expects it unchanged.
            Assert.Equal("<b>law</b><br/>rule", sd.GetExplanation("dharma"));
            Assert.Null(sd.GetExplanation("saṃgha"));
        }

        [Theory]
        [InlineData(2, "2")]
        [InlineData(0, "No")]
        public void MdxFindsWordsExplanationsAndTheCssBesideIt(byte type, string encrypted)
        {
            string path = Path.Combine(dir, "md.mdx");
            WriteMdx(path, type, encrypted);
            File.WriteAllText(Path.Combine(dir, "md.css"), ".x{color:red}");
            var mdx = new Mdx(path);

            Assert.True(mdx.IsGetInfo);
            Assert.Equal("Test MDX", mdx.data.name);
            // The reader must turn &lt; and &gt; in the header back into angle brackets.
            Assert.Equal("a <test>", mdx.data.description);
            Assert.Equal(new[] { "dharma", "dhātu" }, mdx.GetWords("dh"));
            Assert.Equal("<b>law</b>\nrule", mdx.GetExplanation("dharma"));
            Assert.Equal("element", mdx.GetExplanation("dhātu"));
            Assert.Null(mdx.GetExplanation("saṃgha"));
            Assert.Equal("<style>.x{color:red}</style>", mdx.GetCss());
        }

        [Fact]
        public void DamagedOrLzoFilesReadAsNotRight()
        {
            string path = Path.Combine(dir, "bad.mdx");
            WriteMdx(path, 2, "2");
            byte[] b = File.ReadAllBytes(path);
            File.WriteAllBytes(path, b.Take(b.Length / 2).ToArray());
            Assert.False(new Mdx(path).IsGetInfo);

            // Type 1 marks LZO, but Block stores the data raw; the reader is expected to refuse it
            // and give no words.
            WriteMdx(path, 1, "2");
            var lzo = new Mdx(path);
            Assert.False(lzo.IsGetInfo);
            Assert.Empty(lzo.GetWords("d"));

            string sd = Path.Combine(dir, "sd");
            WriteStarDict(sd);
            File.WriteAllText(sd + ".ifo", "bookname=Test SD\n");
            Assert.False(new StarDict(sd).isRightDict);

            WriteStarDict(sd);
            var star = new StarDict(sd);
            File.Delete(sd + ".idx");
            Assert.False(star.ReLoad());
        }
    }
}
