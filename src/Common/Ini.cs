/*
 * Parses an ini file once, in the constructor, into sections that each map keys to values, with
 * both levels compared ordinally and ignoring case. ReadValue then only looks values up and gives
 * an empty string for anything missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NewConceptEnglish.Common
{
    /// <summary>
    /// 读取 ini 文件：[section] 与 key=value，名字不分大小写
    /// </summary>
    class Ini
    {
        private Dictionary<string, Dictionary<string, string>> m_sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public Ini(string path)
        {
            Dictionary<string, string> section = null;
            foreach (string strRawLine in File.ReadAllLines(path, Encoding.UTF8))
            {
                string strLine = strRawLine.Trim();
                int nEqual = strLine.IndexOf('=');
                // The header test runs before the '=' test, so a line like [a=b] names a section.
                // A repeated name, in any case, reopens the same section so that its keys merge.
                if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                {
                    string strName = strLine.Substring(1, strLine.Length - 2).Trim();
                    if (!m_sections.TryGetValue(strName, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        m_sections.Add(strName, section);
                    }
                }
                else if (section != null && nEqual > 0)
                {
                    // Lines before the first header are dropped, and so are lines with no '=' or
                    // starting with it; for example, top=x above [Main] is never stored.
                    string strKey = strLine.Substring(0, nEqual).Trim();
                    // The first value of a key wins: Name=a followed by name=b keeps a.
                    if (!section.ContainsKey(strKey))
                    {
                        section.Add(strKey, strLine.Substring(nEqual + 1).Trim());
                    }
                }
            }
        }

        /// <summary>
        /// 读取一个值，节或键不存在时返回 ""
        /// </summary>
        public string ReadValue(string section, string key)
        {
            Dictionary<string, string> values;
            string strValue;
            if (m_sections.TryGetValue(section, out values) && values.TryGetValue(key, out strValue))
            {
                return strValue;
            }
            return "";
        }
    }
}
