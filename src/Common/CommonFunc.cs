/*
 * Helpers for opening a URL in the browser registered for http, percent-encoding text, and reading
 * the OS version, the first IPv4 address, the executable's file version and the update download
 * folder. The update-file helpers build on GetDownloadPath, so the update info file and its ".tmp"
 * copy are created in the same folder. Each method is static and keeps no state between calls.
 */
using System;
using System.IO;
using System.Text;
using System.Management;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace NewConceptEnglish.Common
{
    /// <summary>
    /// 常用的工具函数
    /// </summary>
	class CommonFunc
    {
        //通过注册表打开浏览器打开许一个网页
        public static void OpenIExplorer(string strUrl)
        {
            // The default value of this key is the command line registered for opening http links.
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command\");
            string cmd = rk.GetValue("").ToString();
            rk.Close();

            //匹配出浏览器路径
            Regex re = new Regex("\"([^\"]+)\"");

            MatchCollection matches = re.Matches(cmd);
            string ieRoot = "";
            // If the command has no quoted part, nothing is launched and the call returns
            // silently.
            if (matches.Count > 0)
            {
                ieRoot = matches[0].Groups[1].Value;
                Process.Start(ieRoot, strUrl);
            }
        }

        //获取字符串的URLEncode编码
        public static string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            // Every byte is escaped, letters and digits included: "ab" becomes "%61%62" and "é"
            // (UTF-8 C3 A9) becomes "%c3%a9".
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append("%" + bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 获取系统类型
        /// </summary>
        /// <returns></returns>
        public static string GetSystemType()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * From Win32_OperatingSystem");
                ManagementObjectCollection propVal = searcher.Get();
                // Only the first returned object is read; with no rows, or on any exception, the
                // method returns "unknow".
                foreach (ManagementObject queryObj in propVal)
                {
                    return queryObj["Version"].ToString();
                }
            }
            catch
            {
            }
            return "unknow";
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP()
        {
            try
            {
                // 以下代码段为获取IP的一段代码，
                IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());

                StringCollection ipCollection = new StringCollection();

                foreach (IPAddress ip in addressList)
                {
                    // Only IPv4 addresses are kept, and the first one in the order DNS returned
                    // them wins.
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ipCollection.Add(ip.ToString());
                    }
                }

                //将可用的IP保存在一个数组中
                string[] IPArray = new string[ipCollection.Count];
                ipCollection.CopyTo(IPArray, 0);
                // Returns an empty string when the host has no IPv4 address; any exception shows a
                // message box and returns null.
                if (ipCollection.Count == 0)
                {
                    return "";
                }
                return IPArray[0];
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }

            return null;
        }

        public static string GetNceVersion()
        {
            string myfilepath = Application.ExecutablePath;
            string myfilename = Path.GetFileName(myfilepath);
            string strRun = Path.GetDirectoryName(myfilepath);
            // Rebuilds the full executable path from its directory and file name; the ":s"
            // specifiers have no effect on string arguments.
            strRun = string.Format("{0:s}\\{1:s}",strRun,myfilename);
            FileVersionInfo myfileversion = FileVersionInfo.GetVersionInfo(strRun);
            return myfileversion.FileVersion;
        }

        public static string GetDownloadPath()
        {
            // Based on the current working directory, not the executable's folder, so it follows
            // any directory change made while running.
            string strDownload = System.IO.Directory.GetCurrentDirectory();
            // The result ends with a backslash, so callers append a file name directly.
            strDownload = string.Format("{0:s}\\{1:s}", strDownload, @"update\");
            if (!Directory.Exists(strDownload))
            {
                Directory.CreateDirectory(strDownload);
            }
            return strDownload;
        }

        public static string GetUpdateInfoFileName()
        {
            return CommonFunc.GetDownloadPath() + PublicUrl.strUpdateFile;
        }

        public static string GetUpdateInfoFileNameBak()
        {
            // Same folder and name as GetUpdateInfoFileName, with ".tmp" appended.
            return CommonFunc.GetDownloadPath() + PublicUrl.strUpdateFile + ".tmp";
        }
    }
}
