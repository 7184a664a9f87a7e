/*
 * Fills MainFrame.allLessons from the book ini files and then attaches link data from
 * linkurls.ini. LoadLessons reads books 1 to 4 in order and calls LoadLinks last, because
 * LoadLinks only walks lessons already in the table. Each lesson is keyed by an stLesson of book
 * and lesson number and stored as a VideoInfo. The audio entries for the four books are kept in
 * static fields. A missing ini file is skipped without error.
 */
using System.IO;

namespace NewConceptEnglish.Common
{
    /// <summary>
    /// 读取配置文件
    /// </summary>
    class LoadConfig
    {
        //表明
        public static string strCommon = "common";
        
        /// <summary>
        /// Set by LoadLinks from the "audio" section of linkurls.ini, keys book1 to book4; they
        /// stay null if that file is missing.
        /// </summary>
        public static string strBook1Audio;
        public static string strBook2Audio;
        public static string strBook3Audio;
        public static string strBook4Audio;

        /// <summary>
        /// 装载课文
        /// </summary>
        public static void LoadLessons()
        {
            string strPath = PublicUrl.strTextPath;   //文本文件路径
            string strPathName;

            strPathName = strPath + "book1.ini";
            // Books are loaded one after another into the same shared table; lesson numbers
            // restart at 1 for each book.
            LoadBook(1, strPathName);
            strPathName = strPath + "book2.ini";
            LoadBook(2, strPathName);
            strPathName = strPath + "book3.ini";
            LoadBook(3, strPathName);
            strPathName = strPath + "book4.ini";
            LoadBook(4, strPathName);

            // Must run after every LoadBook call, since it only updates lessons already in
            // MainFrame.allLessons.
            LoadLinks();
        }

        static void LoadBook(int nBook, string strPathName)
        {
            const string strSection = "lesson";
            const string strTitle = "title";
            const string strFileName = "filename";
            const string strAudio = "audio";
            if(!File.Exists(strPathName)) return;
            
            // 逐行读入
            Ini ini = new Ini(strPathName);

            // Per-book video folder under the working directory, for example "\res\video\2\" for
            // book 2.
            string strVideoPath = Directory.GetCurrentDirectory() + string.Format(@"\res\video\{0:D}\", nBook);
            
            int i = 1;
            
            bool bError = false;
            // Reads sections lesson1, lesson2 and so on; a section with an empty title is skipped,
            // and two empty titles in a row end the scan.
            while(true)
            {
                string strKey = strSection + i;
                string strBuf;
                string strFile;
                string strAudioName;

                // 读取课件标题
                strBuf = ini.ReadValue(strKey, strTitle);

                // 读取课件文件名
                strFile = ini.ReadValue(strKey, strFileName);

                //读取录音结尾
                strAudioName = ini.ReadValue(strKey, strAudio);

                // Example: lesson1 has a title, lesson2 is empty, lesson3 has a title, so scanning
                // goes on; lessons 4 and 5 are both empty, so the loop returns after lesson5.
                if(strBuf.Length > 0)
                {
                    string strListString;
                    // The list-box text joins the section name and the title with two spaces, for
                    // example "lesson3  " followed by the title.
                    strListString = strKey + "  " + strBuf;
                    VideoInfo info = new VideoInfo();

                    info.nBook = nBook;
                    info.strLession = strKey;
                    info.strTitle = strBuf;
                    info.strVideoFileName = strFile;
                    info.strVideoPath = strVideoPath;
                    info.strAudioName = strAudioName;
                    info.strListBoxText = strListString;

                    stLesson stlesson;
                    stlesson.nBook = nBook;
                    stlesson.nLesson = i;
                    MainFrame.allLessons.Add(stlesson, info);

                    // A valid section resets the flag, so only consecutive gaps end the loop.
                    bError = false;
                }
                else
                {
                    if(bError)  return;
                    if(!bError) bError = true;
                }

                i ++; // 读取下一小节
            }
        }

        public static void LoadLinks()
        {
            const string strVideo = "video";
            const string strAudio = "audio";
            const string strUrlFile = "linkurls.ini";
            string strPath = PublicUrl.strTextPath;   //文本文件目录
            string strPathName = strPath + strUrlFile;
            
            if (!File.Exists(strPathName)) return;
            Ini ini = new Ini(strPathName);

            //得到课文与迅雷链接的对应关系
            System.Collections.IDictionaryEnumerator et = MainFrame.allLessons.GetEnumerator();
            while (et.MoveNext())
            {
                stLesson lesson = (stLesson)et.Key;
                VideoInfo info = (VideoInfo)et.Value;
                // The key is book and lesson joined by a dot, for example book 2 lesson 15 gives
                // "2.15" in the "video" section.
                string strLessonKey = string.Format("{0:d}.{1:d}", lesson.nBook, lesson.nLesson);

                string strValue = ini.ReadValue(strVideo, strLessonKey);
                // A lesson with no entry gets whatever ReadValue returns for a missing key.
                info.strThunderUrl = strValue;
            }

            strBook1Audio = ini.ReadValue(strAudio, "book1");
            strBook2Audio = ini.ReadValue(strAudio, "book2");
            strBook3Audio = ini.ReadValue(strAudio, "book3");
            strBook4Audio = ini.ReadValue(strAudio, "book4");
        }

        public static string strVersion = "version";
        public static string strAD = "ad";
        public static string strADEnable = "enable";
        public static string strADLink = "link";
        public static string strADText = "text";
    }
}
