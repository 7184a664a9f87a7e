/*
 * Plain data holder of public fields; nothing here sets or checks the character positions.
 */
namespace NewConceptEnglish
{
    /// <summary>
    /// 一行歌词：时间标签、文本，以及文本在文本框中的起止字符位置
    /// </summary>
    public class Lrc
    {
        public string sTime;
        public string sText;
        public int nCharFirstPosition;
        public int nCharEndPosition;
    }
}
