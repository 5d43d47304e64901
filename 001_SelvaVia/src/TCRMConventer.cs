/*
 * Converts text between Devanagari and IAST-style Latin transliteration by greedy longest-prefix
 * matching against rules built from three static tables. initRules must run before ConvertToRM or
 * ConvertToTC. It pairs every consonant with every vowel sign, adds each consonant's virama and
 * bare forms, then adds independent vowels, signs and digits. Finally it keeps two copies of the
 * rules, each sorted longest-first by one side. The two converters repeatedly consume the longest
 * matching prefix, copy spaces through and return a fixed message on the first unmatched
 * character. ConvertToT1C instead uses a caller-supplied triple list stored by setRules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelvaVia
{
    public class TCRMConventer
    {
        /// <summary>
        /// One rule pairing a Latin form (rm) with its Devanagari form (tc); each rule is used in
        /// both directions.
        /// </summary>
        private class tc_rm
        {
            public string rm { get; set; }
            public string tc { get; set; }
        }

        /// <summary>
        /// Columns are the Latin vowel, the independent vowel letter and the dependent vowel sign;
        /// the first row's sign is empty because a bare consonant letter already carries a.
        /// </summary>
        private static String[,] vowels =
        {
        { "a",   "अ", "" },
        { "ā",   "आ", "ा" },
        { "i",   "इ", "ि" },
        { "ī",   "ई", "ी" },
        { "u",   "उ", "ु" },
        { "ū",   "ऊ", "ू" },
        { "e",   "ए", "े" },
        { "ai",  "ऐ", "ै" },
        { "o",   "ओ", "ो" },
        { "au",  "औ", "ौ" },
        { "ṛ",  "ऋ", "ृ" },
        { "ṝ",  "ॠ", "ॄ" },
        { "ḷ",  "ऌ", "ॢ" },
        { "ḹ", "ॡ", "ॣ" }
        };

        /// <summary>
        /// Two columns, Latin side then Devanagari side, added as rules unchanged; after the length
        /// sort "//" is tried before "/".
        /// </summary>
        private static String[,] other =
        {
            {"ṃ",   "ं" },
            { "ṁ",   "ं" },
            { "ḥ",   "ः" },
            { "m̐",  "ँ" },
            { "oṃ", "ॐ" },

            { "'", "ऽ"},
            { "º", "º"},
             { "/", "।"},
             { "//", "॥"},
             { "卐", "卐"},
             { "卍", "卍"},

             { "0", "०"},
             {"1", "१"},
             {"2", "२"},
             {"3", "३"},
             {"4", "४"},
             {"5", "५"},
             {"6", "६"},
             {"7", "७"},
             {"8", "८"},
             {"9", "९"},
        };


        /// <summary>
        /// Columns are the Latin syllable ending in a, the consonant letter, and that letter with
        /// virama.
        /// </summary>
        private static String[,] consonants =
        {
        { "ka",   "क",  "क्" },
        { "kha",   "ख", "ख्" },
        { "ga",   "ग",  "ग्" },
        { "gha",   "घ", "घ्" },
        { "ṅa",  "ङ",  "ङ्" },

        { "ca",  "च",  "च्" },
        { "cha",   "छ", "छ्" },
        { "ja",  "ज",  "ज्" },
        { "jha",   "झ", "झ्" },
        { "ña",   "ञ", "ञ्" },

        { "ṭa",   "ट", "ट्" },
        { "ṭha",   "ठ", "ठ्" },
        { "ḍa",   "ड", "ड्" },
        { "ḍha",   "ढ", "ढ्" },
        { "ṇa",   "ण", "ण्" },

        { "ta",   "त", "त्" },
        { "tha",   "थ", "थ्" },
        { "da",   "द", "द्" },
        { "dha",  "ध", "ध्" },
        { "na",  "न", "न्" },

        { "pa",   "प", "प्" },
        { "pha",   "फ", "फ्" },
        { "ba",   "ब", "ब्" },
        { "bha",   "भ", "भ्" },
        { "ma",  "म", "म्" },

        { "ya",  "य",  "य्" },
        { "ra",  "र",  "र्" },
        { "la",  "ल",  "ल्" },
        { "va",  "व",   "व्" },
        { "śa",  "श", "श्" },

        { "ṣa",  "ष", "ष्" },
        { "sa",  "स", "स्" },
        { "ha",  "ह", "ह्" },
        };

        /// <summary>
        /// Shared by both sorted lists; initRules only appends, so each call adds the whole rule
        /// set again.
        /// </summary>
        private static List<tc_rm> ruleList = new List<tc_rm>();

        /// <summary>
        /// Triples used only by ConvertToT1C; stays null until setRules is called.
        /// </summary>
        private static List<Tuple<string, string, string>> rules
        {
            get; set;
        }

        private static List<tc_rm> tc_rules
        {
            get; set;
        }
        private static List<tc_rm> rm_rules
        {
            get; set;
        }

        public static void initRules()
        {
            for (int i = 0; i < consonants.Length / 3; i++)
            {

                // Drops the trailing a, so "kha" gives the stem "kh".
                String temp = consonants[i, 0].Remove(consonants[i, 0].Length - 1, 1);
                // Starts at 1: row 0 would rebuild the bare syllable that rule3 already adds, with
                // an empty sign.
                for (int j = 1; j < vowels.Length / 3; j++)
                {
                    // For example, stem "kh" with "ā" gives "khā", mapped to ख followed by the ā
                    // sign.
                    tc_rm rule1 = new tc_rm
                    {
                        rm = temp + vowels[j, 0],
                        tc = consonants[i, 1] + vowels[j, 2]
                    };
                    ruleList.Add(rule1);
                }



                // The stem alone maps to the virama form, so "kh" becomes ख् when no vowel follows
                // it.
                tc_rm rule2 = new tc_rm
                {
                    rm = temp,
                    tc = consonants[i, 2]
                };

                tc_rm rule3 = new tc_rm
                {
                    rm = consonants[i, 0],
                    tc = consonants[i, 1]
                };

                ruleList.Add(rule2);
                ruleList.Add(rule3);


            }
            for (int i = 0; i < vowels.Length / 3; i++)
            {

                tc_rm rule = new tc_rm
                {
                    rm = vowels[i, 0],
                    tc = vowels[i, 1]
                };
                ruleList.Add(rule);
            }

            for (int i = 0; i < other.Length / 2; i++)
            {
                tc_rm rule = new tc_rm
                {
                    rm = other[i, 0],
                    tc = other[i, 1]
                };
                ruleList.Add(rule);
            }


            // OrderBy is stable, so after Reverse longer keys come first and keys of equal length
            // run in reverse table order. This makes matching greedy: "khā" is taken whole rather
            // than as "k" (क्) followed by "hā".
            rm_rules = ruleList.OrderBy(x => x.rm.Length).ToList();

            // Sorting by Devanagari length lets "का" match as one unit before the shorter "क"
            // does.
            tc_rules = ruleList.OrderBy(x => x.tc.Length).ToList();

            rm_rules.Reverse();
            tc_rules.Reverse();

        }


        /// <summary>
        /// Stores the caller's list itself, so later edits to that list change what ConvertToT1C
        /// produces.
        /// </summary>
        public static void setRules(List<Tuple<string, string, string>> _rules)
        {
            rules = _rules;
        }

        public static void testfun()
        {
        }

        public static string ConvertToRM(string input)
        {
            string res = "";
            while (input.Length > 0)
            {
                if (input[0] == ' ')
                {
                    res += " ";
                    input = input.Remove(0, 1);
                    continue;
                }
                bool legalTag = false;
                // tc_rules is null until initRules runs, and this loop throws in that case.
                foreach (tc_rm tmp in tc_rules)
                {
                    if (input.StartsWith(tmp.tc))
                    {
                        legalTag = true;
                        res += tmp.rm;
                        input = input.Remove(0, tmp.tc.Length);
                        break;
                    }
                }
                if (legalTag == false)
                {
                    // Reached by a dependent vowel sign with no consonant before it. j starts at 1
                    // because StartsWith with row 0's empty sign would always succeed. Each sign
                    // is a single character, so exactly one is removed.
                    for (int j = 1; j < vowels.Length / 3; j++)
                    {
                        if (input.StartsWith(vowels[j, 2]))
                        {
                            legalTag = true;
                            res += vowels[j, 0];
                            input = input.Remove(0, 1);
                            break;
                        }
                    }

                    if (legalTag == false)
                    {
                        // Any partial result is thrown away and the fixed message is returned in
                        // its place.
                        res = "不符合转换规则";
                        return res;
                    }

                }
            }
            return res;
        }

        public static string ConvertToTC(string input)
        {
            string res = "";
            while (input.Length > 0)
            {
                if (input[0] == ' ')
                {
                    res += " ";
                    input = input.Remove(0, 1);
                    continue;
                }
                bool legalTag = false;
                // Longest Latin keys are tried first, so "kha" wins over the stem "k".
                foreach (tc_rm tmp in rm_rules)
                {
                    if (input.StartsWith(tmp.rm))
                    {
                        legalTag = true;
                        res += tmp.tc;
                        input = input.Remove(0, tmp.rm.Length);
                        break;
                    }
                }
                if (legalTag == false)
                {
                    res = "不符合转换规则";
                    return res;
                }
            }
            return res;
        }


        public static string ConvertToT1C(string input)
        {

            string res = "";
            // Input is lowercased first; spaces get no special handling here and need a rule of
            // their own.
            input = input.ToLower();

            bool legalTag = true;
            while (input.Length > 0)
            {
                legalTag = false;
                foreach (Tuple<string, string, string> tmp in rules)
                {
                    // Rules are tried in the caller's list order, not by length, so earlier
                    // entries take precedence.
                    if (input.StartsWith(tmp.Item1) == true)
                    {
                        int lenthNeedToMove = tmp.Item1.Length + 1;
                        // If the character after the key is a, it is consumed too and Item3 is
                        // used; otherwise Item2 is used and only the key is consumed. With key
                        // "k", "ka" gives Item3 and removes 2 characters, while "k" alone or "ki"
                        // gives Item2 and removes 1.
                        if (lenthNeedToMove <= input.Length && input[lenthNeedToMove - 1] == 'a')
                            res += tmp.Item3;
                        else
                        {
                            res += tmp.Item2;
                            lenthNeedToMove -= 1;
                        }

                        legalTag = true;

                        input = input.Remove(0, lenthNeedToMove);
                        break;

                    }
                }

                if (legalTag == false)
                {
                    // No rule matched the current prefix, so the fixed message replaces the whole
                    // result.
                    return "不符合转换规则";
                }
            }
            return res;
        }
    }
}
