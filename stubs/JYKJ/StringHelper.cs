// JYKJ.StringHelp 的替身：取分隔符之前或之后的文本。
using System;

namespace JYKJ.StringHelp
{
    public static class StringHelper
    {
        /// <summary>
        /// 第一个分隔符之前的文本，没有分隔符时为空
        /// </summary>
        public static string GetLeft(string str, string separator, bool ignoreCase)
        {
            int index = str.IndexOf(separator, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            return index < 0 ? string.Empty : str.Substring(0, index);
        }

        /// <summary>
        /// 第一个分隔符之后的文本，没有分隔符时为空
        /// </summary>
        public static string GetRight(string str, string separator, bool ignoreCase)
        {
            int index = str.IndexOf(separator, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            return index < 0 ? string.Empty : str.Substring(index + separator.Length);
        }
    }
}
