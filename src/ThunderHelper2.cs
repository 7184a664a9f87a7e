/*
 * Exposes the native XLDownload.dll download engine through P/Invoke. Tasks are named by an int id
 * passed by ref, and string arguments are marshalled as UTF-16 where CharSet.Unicode is set.
 */
using System.Runtime.InteropServices;

namespace NewConceptEnglish
{
    ///<summary>
    ///迅雷下载引擎（XLDownload.dll）接口
    ///</summary>
    public class ThunderHelper2
    {
        [DllImport("XLDownload.dll")]
        public static extern bool XLInitDownloadEngine();

        [DllImport("XLDownload.dll")]
        public static extern bool XLUninitDownloadEngine();

        [DllImport("XLDownload.dll")]
        public static extern bool XLStopTask(int lTaskId);

        /// <summary>
        /// lTaskId is passed by ref, so callers pass a variable that the call can fill.
        /// </summary>
        [DllImport("XLDownload.dll", CharSet = CharSet.Unicode)]
        public static extern int XLContinueTaskFromTdFile(string strTdFileName, ref int lTaskId);

        [DllImport("XLDownload.dll", CharSet = CharSet.Unicode)]
        public static extern int XLURLDownloadToFile(string strFileName, string strUrl, string strRefUrl, ref int lTaskId);

        [DllImport("XLDownload.dll")]
        public static extern int XLQueryTaskInfo(int lTaskId, ref int nStatus, ref double dFileSize, ref double dRecvSize);
    }
}
