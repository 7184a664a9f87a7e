/*
 * Per-lesson data as public fields, plus a struct key. Because stLesson holds two ints, a freshly
 * built key equals a stored one in a Hashtable by field values.
 */
namespace NewConceptEnglish
{
    /// <summary>
    /// 一课的信息：标题、视频、音频和迅雷下载链接
    /// </summary>
    public class VideoInfo
    {
        public int nBook;
        public string strLession;
        public string strTitle;
        public string strVideoFileName;
        public string strVideoPath;
        public string strAudioName;
        public string strListBoxText;
        public string strThunderUrl;
    }

    /// <summary>
    /// 课文的键：第几册第几课
    /// </summary>
    public struct stLesson
    {
        public int nBook;
        public int nLesson;
    }
}
