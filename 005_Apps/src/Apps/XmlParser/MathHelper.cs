/*
 * Classifies strings with regular expressions and parsing checks: numbers, constants, names, and
 * subscription expressions shaped like `sign[index]`. IsSubscribeString checks the bracket shape,
 * then hands the text before `[` to IsModuleFilterString and the bracket content to
 * IsModuleFilterIndex. IsModuleFilterIndex tries an unsigned integer, then a `x.LoopIndex` form,
 * then another module filter string. Each call builds its own Regex objects and keeps no state.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Apps.XmlParser
{
    public class MathHelper
    {
        public static bool IsNumber(string strNumber)
        {
            if (strNumber is null)
            {
                return false;
            }
            // Any character other than a digit, dot or minus rejects the input.
            Regex rNotNumber = new Regex("[^0-9.-]");
            // Rejects two dots with only digits between them, such as "1.2.3" or "..", and the
            // next pattern does the same for minus signs.
            Regex rTwoDot = new Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
            Regex rTwoDot2 = new Regex(@"[0-9]*[-][0-9]*[-][0-9]*");

            // The leading character may be a sign, a dot or a digit, and the text must end in a
            // digit; "-.5" matches as '-', no digits, '.', then '5'.
            string realNum = @"^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";//负数，正数
            string intNum = @"^([-]|[0-9])[0-9]*$";//负整数，正整数
            // Each alternative keeps its own ^ and $ anchors, so the whole string must match one
            // of the two patterns.
            Regex rRealOrInt = new Regex("(" + realNum + ")|(" + intNum + ")");



            // "12.5" passes all four tests and returns true; "5." fails because neither pattern
            // accepts a trailing dot.
            if (rNotNumber.IsMatch(strNumber)
                || rTwoDot.IsMatch(strNumber)
                || rTwoDot2.IsMatch(strNumber)
                || !rRealOrInt.IsMatch(strNumber))
                return false;
            else
                return true;

        }

        public static bool IsConst(string strNumber)
        {
            // IsString accepts the empty string, so IsConst("") is true.
            if (IsInt(strNumber) || IsFloat(strNumber) || IsString(strNumber))
            {
                return true;
            }
            return false;
        }

        public static bool IsInt(string strValue)
        {
            // Only an optional sign and digits are checked; the value's range is not.
            Regex rInt = new Regex(@"^[-+]?[0-9]+$");
            return rInt.IsMatch(strValue);
        }

        public static bool IsFloat(string strValue)
        {
            // At least one digit is needed before the dot, so "3." and "+3.25" match but ".5" does
            // not.
            Regex rFloat = new Regex(@"^([-+]?[0-9]+)([.]?[0-9]*)$");
            return rFloat.IsMatch(strValue);
        }

        public static bool IsString(string strValue)
        {
            Regex rFloat = new Regex(@"^[A-Za-z0-9\u4e00-\u9fa5_,]*$");
            return rFloat.IsMatch(strValue);
        }
        public static bool IsNameString(string strValue)
        {
            Regex rFloat = new Regex(@"^[A-Za-z0-9_]*$");
            return rFloat.IsMatch(strValue);
        }

        public static bool IsSubscribeString(string strValue)
        {
            if(string.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }
            try
            {
                // 直接添加的两种
                if("TRIGGER_STRING[]" == strValue || "TRIGGER_STRING" == strValue)
                {
                    return true;
                }

                // 输入必须有并且只有一个 [ ]
                if(1 != strValue.Count(p => p == '[') ||
                    1 != strValue.Count(p => p == ']'))
                {
                    return false;
                }
                if(!strValue.EndsWith("]"))
                {
                    return false;
                }
                // 验证类型
                var iStartIdx = -1;
                var iEndIdx = -1;
                iStartIdx = strValue.IndexOf('[');
                iEndIdx = strValue.IndexOf(']');
                var bOk = false;
                // 没写下标情况：Test1[]
                if(iStartIdx + 1 == iEndIdx)
                {
                    bOk = IsModuleFilterString(strValue.Substring(0, iStartIdx));
                }
                else
                {
                    // For "1 A.B[2]", the sign is "1 A.B" and the index is "2".
                    var strSign = strValue.Substring(0, iStartIdx);
                    var strIndex = strValue.Substring(iStartIdx + 1, iEndIdx - iStartIdx - 1);
                    bOk = IsModuleFilterString(strSign) && IsModuleFilterIndex(strIndex);
                }
                return bOk;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public static bool IsModuleFilterString(string strValue)
        {

            if (string.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }
            // The text before the first space must parse as an unsigned integer, as "1" does in "1
            // A.B".
            var iSpaceIdx = strValue.IndexOf(" ");
            if (iSpaceIdx < 0)
            {
                return false;
            }
            var strArySign = strValue.Substring(0, iSpaceIdx);
            var ret = false;
            try
            {
                ret = uint.TryParse(strArySign, out uint _id);
            }
            catch (Exception)
            {
                ret = false;
            }
            if (!ret)
            {
                return false;
            }
            // The dot is counted over the whole string, so "1 A.B.C" is rejected.
            if (1 != strValue.Count(p => p == '.'))
            {
                return false;
            }
            var iModuleDot = strValue.IndexOf(".");
            // Only a dot in the first position can fail here.
            if (!(0 < iModuleDot && iModuleDot < strValue.Length))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 普通数字、循环变量、Module字符串
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static bool IsModuleFilterIndex(string strValue)
        {
            if (string.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }
            // Tried in order: "3" passes as an index, "L.LoopIndex" as a loop index, and "2 A.B"
            // as a module string.
            var IsIndex = IsUint(strValue);
            if (IsIndex)
            {
                return true;
            }
            var IsLoopInex = IsModuleLoopIndex(strValue);
            if (IsLoopInex)
            {
                return true;
            }
            var IsSign = IsModuleFilterString(strValue);
            if (IsSign)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查是不是<LoopIndex>.LoopIndex
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static bool IsModuleLoopIndex(string strValue)
        {
            if (string.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }
            if (1 != strValue.Count(p => p == '.'))
            {
                return false;
            }
            var iModuleDot = strValue.IndexOf(".");
            if (!(0 < iModuleDot && iModuleDot < strValue.Length))
            {
                return false;
            }
            // "L1.LoopIndex" passes; ".LoopIndex" has already failed because its dot is at
            // position zero.
            var strTemp = strValue.Substring(iModuleDot + 1);
            if ("LoopIndex" != strTemp)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 验证字符串是否是UInt
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static bool IsUint(string strValue)
        {

            var ret = false;
            try
            {
                // Negative values such as "-1" and values above 4294967295 make TryParse return
                // false.
                ret = uint.TryParse(strValue, out uint _id);
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
    }
}
