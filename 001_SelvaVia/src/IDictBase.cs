/*
 * Implemented by Mdx and StarDict. Their GetWords match a case-insensitive prefix, and their
 * GetExplanation returns null for an unknown word.
 */
using System.Collections.Generic;

namespace SelvaVia.dict
{
    public interface IDictBase
    {
        DictTableBase basedata { get; }

        void Close();

        /// <summary>
        /// 重新读取词典文件，文件不在或读不出时返回 false
        /// </summary>
        bool ReLoad();

        List<string> GetWords(string input);

        string GetExplanation(string word);
    }
}
