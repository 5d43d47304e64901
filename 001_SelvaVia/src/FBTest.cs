/*
 * Holds one test case: the keys typed, the expected romanized and script texts, and what the input
 * method produced. Each IME_* setter compares its value with the expected text at the moment it is
 * set and stores the result as a flag. The colour and state strings are derived from those flags
 * for display. Iast and Fw must therefore be set before IME_Iast and IME_Fw, or the comparison
 * uses the old values.
 */
using System;

namespace SelvaVia
{
    public class FBTest
    {
        /// <summary>
        /// 是否输出正确（转换后的罗马化，以及对应的梵文都要是正确的）
        /// </summary>
        public bool IsRight 
        {
            get 
            {
                // Both flags start false, so a case whose outputs were never set counts as
                // incorrect.
                return IsIastRight && IsFWRight;
            } 
        }

        public bool IsIastRight { get; set; }

        public bool IsFWRight { get; set; }
        

        const string correctColor = "#FF17CB17";
        const string incorrectColor = "Red";

        public string BackColor { get { return IsRight ? correctColor : incorrectColor; } }

        public string Iast_BackColor { get { return IsIastRight ? correctColor : incorrectColor; } }

        /// <summary>
        /// Set by AutoTest to the case's order in the run, counting from 1.
        /// </summary>
        public int Index { get; set; }

        public string FW_BackColor { get { return IsFWRight ? correctColor : incorrectColor; } }


        const string passStr = "PASS";
        const string unPassStr = "Incorrect";
        public string StateStr { get { return IsRight ? passStr : unPassStr; } }
        public string RM_StateStr { get { return IsIastRight ? passStr : unPassStr; } }

        public string TC_StateStr { get { return IsFWRight ? passStr : unPassStr; } }
        /// <summary>
        /// 输入的罗马化
        /// </summary>
        public string Iast { get; set; }
        /// <summary>
        /// 对应需要出现的梵文
        /// </summary>
        public string Fw { get; set; }
        /// <summary>
        /// 输入法的按键输入
        /// </summary>
        public string Input { get; set; }

        string ime_iast { get; set; }
        /// <summary>
        /// 输入法输出的罗马字
        /// </summary>
        public string IME_Iast 
        {
            get { return ime_iast; }
            set 
            {
                ime_iast = value;
                // The comparison is ordinal and exact: a difference in case, diacritics or spacing
                // makes it false.
                if (ime_iast == Iast)
                    IsIastRight = true;
                else
                    IsIastRight = false;
            } 
        }

        string ime_fw { get; set; }
        /// <summary>
        /// 输入法输出的梵文结果
        /// </summary>
        public string IME_Fw 
        {
            get { return ime_fw; }
            set 
            {
                ime_fw = value;
                // The same rule as IME_Iast, applied to the script output.
                IsFWRight = (ime_fw == Fw);
            } 
        }
    }
}
