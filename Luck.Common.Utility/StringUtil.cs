/*
 * Static text helpers. ReplaceTemplate pulls each [..] token out of a string and, by default,
 * rewrites the string into a composite format with {n} slots. FormateString then fills those slots
 * from the returned list, so the two run in that order on the same list. getSpell maps one
 * character to an initial letter through ordered culture comparisons, and GetChineseSpell joins
 * those initials across a whole string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Luck.Common.Utility
{
    /// <summary>
    /// 字符处理类
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// 输入字符串用[]括起来的内容
        /// </summary>
        /// <param name="input"></param>
        /// <param name="isreplace"></param>
        /// <returns></returns>
        public static List<string> ReplaceTemplate(ref string input, bool isreplace = true)
        {
            // Holds every bracketed token in order of appearance, duplicates included, so list
            // positions line up with the slot numbers written below.
            List<string> result = new List<string>();
            // Maps each distinct token to the position of its first appearance; only a first
            // appearance triggers a replace.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            // The lazy .+? stops at the nearest closing bracket, so "[a] and [b]" yields a and b
            // rather than one long span.
            var matches = Regex.Matches(input, @"(\[.+?\])");
            string strPattern = @"$1";
            foreach (Match match in matches)
            {
                // Group 1 spans the whole match, so this keeps the bracketed text with its
                // brackets stripped.
                result.Add(match.Result(strPattern).Replace("[", "").Replace("]", ""));
            }
            // Example: "[x]+[y]-[x]" gives the list x,y,x and the input becomes "{0}+{1}-{0}".
            // With isreplace false, the input is left unchanged and only the list is returned.
            if (isreplace)
            {
                //替换，相同字符串用同一个
                for (int i = 0; i < result.Count; i++)
                {
                    if (!dic.ContainsKey(result[i]))
                    {
                        dic.Add(result[i], i);
                        // The slot number is the list position of the first appearance, so each
                        // {n} matches the value at position n of the returned list.
                        input = input.Replace("[" + result[i] + "]", "{" + i.ToString() + "}");
                    }
                }
            }
            // Any literal { or } already in the input stays in it, and string.Format in
            // FormateString will read it as format syntax.
            return result;
        }


        /// <summary>
        /// 格式化字符串进行替换，先调用后ReplaceTemplate(ref string input, bool isreplace = true)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string FormateString(string input, List<string> param)
        {
            // Copies into object[] so that string.Format receives each value as its own argument
            // rather than the list as a single argument.
            object[] obj = new object[param.Count];
            for (int i = 0; i < param.Count; i++)
            {
                obj[i] = param[i];
            }
            // Throws FormatException when the template names a slot at or beyond param.Count.
            return string.Format(input, obj);
        }

        /// <summary>
        /// 等于C++中的Chr函数。返回指定ASCII码的字符字符串。
        /// </summary>
        /// <param name="asciiCode">ASCII码。</param>
        /// <returns>返回指定ASCII码的字符字符串。</returns>
        public static string Chr(int asciiCode)
        {
            // Only values 0..255 fit in the single byte decoded below; any other value throws.
            if (asciiCode >= 0 && asciiCode <= 255)
            {
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                byte[] byteArray = new byte[] { (byte)asciiCode };
                return asciiEncoding.GetString(byteArray);
            }
            else
            {
                throw new Exception("ASCII码不可用.输入的数字必须在0到255之间的数");
            }
        }

        /// <summary>
        /// 获得中文首字母
        /// </summary>
        /// <param name="cnChar"></param>
        /// <returns></returns>
        public static string getSpell(string cnChar)
        {
            // String.CompareTo is culture-sensitive, so the letter chosen follows the current
            // culture's sort order. The checks run in ascending order, and the first boundary that
            // the input sorts below picks the letter.
            if (cnChar.CompareTo("吖") < 0)
            {
                // Characters sorting below the first boundary keep their own first character,
                // upper-cased. Digits, punctuation, whitespace and surrogate halves map to "0"
                // instead.
                string _result = cnChar.Substring(0, 1).ToUpper();
                if (char.IsNumber(_result, 0)) return "0";
                if (Char.IsPunctuation(_result[0])) return "0";
                if (Char.IsWhiteSpace(_result[0])) return "0";
                if (Char.IsHighSurrogate(_result[0])) return "0";
                if (Char.IsLowSurrogate(_result[0])) return "0";
                return _result;
            }
            else if (cnChar.CompareTo("八") < 0) return "A";
            else if (cnChar.CompareTo("嚓") < 0) return "B";
            else if (cnChar.CompareTo("咑") < 0) return "C";
            else if (cnChar.CompareTo("妸") < 0) return "D";
            else if (cnChar.CompareTo("发") < 0) return "E";
            else if (cnChar.CompareTo("旮") < 0) return "F";
            else if (cnChar.CompareTo("铪") < 0) return "G";
            else if (cnChar.CompareTo("讥") < 0) return "H";
            else if (cnChar.CompareTo("咔") < 0) return "J";
            else if (cnChar.CompareTo("垃") < 0) return "K";
            else if (cnChar.CompareTo("呒") < 0) return "L";
            else if (cnChar.CompareTo("拏") < 0) return "M";
            else if (cnChar.CompareTo("噢") < 0) return "N";
            else if (cnChar.CompareTo("妑") < 0) return "O";
            else if (cnChar.CompareTo("七") < 0) return "P";
            else if (cnChar.CompareTo("亽") < 0) return "Q";
            else if (cnChar.CompareTo("仨") < 0) return "R";
            else if (cnChar.CompareTo("他") < 0) return "S";
            else if (cnChar.CompareTo("哇") < 0) return "T";
            else if (cnChar.CompareTo("夕") < 0) return "W";
            else if (cnChar.CompareTo("丫") < 0) return "X";
            else if (cnChar.CompareTo("帀") < 0) return "Y";
            else if (cnChar.CompareTo("咗") < 0) return "Z";

            // Input sorting at or above the last boundary also yields "0", which GetChineseSpell
            // treats as having no initial.
            return "0";
        }


        /// <summary>  
        /// 获得字符串的首位拼音  
        /// </summary>  
        /// <param name="strText"></param>  
        /// <returns></returns>  
        public static string GetChineseSpell(string strText)
        {
            // Walks UTF-16 code units one at a time, so each half of a surrogate pair reaches
            // getSpell alone and is dropped as "0".
            int len = strText.Length;
            string str = "";
            for (int i = 0; i < len; i++)
            {
                string c = getSpell(strText.Substring(i, 1));

                // Drops unmapped characters. For example, "A1 b" gives "AB" because the digit and
                // the space map to "0".
                if (c != "0")
                {
                    str += c;
                }
            }

            // Empty input returns an empty string.
            return str;
        }
    }
}
