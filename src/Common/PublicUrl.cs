/*
 * Builds the resource folder paths from the process's current directory on every read, joined with
 * backslashes, so they follow any later change of that directory.
 */
using System.IO;

namespace NewConceptEnglish.Common
{
    /// <summary>
    /// 公用的路径和文件名，目录都相对于当前目录
    /// </summary>
    class PublicUrl
    {
        // 课文配置文件目录
        public static string strTextPath
        {
            get { return Directory.GetCurrentDirectory() + @"\res\text\"; }
        }

        // 音频和歌词目录
        public static string strMp3Path
        {
            get { return Directory.GetCurrentDirectory() + @"\res\mp3\"; }
        }

        // 升级信息文件名
        public static string strUpdateFile = "update.ini";
    }
}
