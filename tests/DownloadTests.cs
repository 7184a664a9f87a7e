/*
 * Drives MainFrame through a missing-audio case. A lesson without its files shows the download
 * pages; when a .td file appears and is then renamed, the audio page unpacks the cabinet and the
 * text page takes over. The class also checks that a stray rename changes nothing and that the
 * link settings yield book and lesson URLs.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NewConceptEnglish.Common;
using Xunit;

namespace NewConceptEnglish.Tests
{
    public class DownloadTests : TestBase
    {
        [Fact]
        public void BookAudioArrivesAndIsUnpackedForTheLesson()
        {
            MainFrame frame = StartMainFrame();
            // Index 2 is lesson 3 of book 1, whose audio the asserts below expect to be absent, so
            // the download page replaces the text page.
            frame.listBoxLessons.SelectedIndex = 2;
            Assert.False(frame.m_originalContext.Visible);
            Assert.True(frame.m_downloadAudio.Visible);
            Assert.Contains("lesson3  The Rainy Morning", Get<Label>(frame.m_downloadAudio, "labelTitle").Text);
            Assert.Contains("lesson3  The Rainy Morning", Get<Label>(frame.m_downloadVideo, "label4").Text);

            // Copying in book1.cab.td fires the watcher's Created event, which must show the
            // downloading panel within 3000 ms.
            File.Copy(Path.Combine(RepoRoot, "tests", "data", "book1.cab"), Mp3Path("book1.cab.td"));
            Assert.True(WaitFor(() => Get<Panel>(frame.m_downloadAudio, "panelDownloading").Visible, 3000));
            // The download engine, another program, renames the finished file.
            Process.Start("mv", "\"" + Mp3Path("book1.cab.td") + "\" \"" + Mp3Path("book1.cab") + "\"").WaitForExit();

            // After the rename to book1.cab, the page must unpack 1-3.mp3 into the mp3 folder and
            // let ShowLesson swap in the text page with the lesson's words.
            Assert.True(WaitFor(() => frame.m_originalContext.Visible, 3000));
            Assert.True(File.Exists(Mp3Path("1-3.mp3")));
            Assert.Contains("Lucy forgot her umbrella.", Get<RichTextBox>(frame.m_originalContext, "richTextBox1").Text);
        }

        [Fact]
        public void RenameOfAFileNotInTheFolderUnpacksNothing()
        {
            MainFrame frame = StartMainFrame();
            int nComplete = 0;
            frame.m_downloadAudio.DownloadAudioComplete += delegate { nComplete++; };
            int nFiles = Directory.GetFiles(Mp3Path("")).Length;

            // The name is passed straight in while no such file is in the folder; neither the
            // completion count nor the file count may change.
            frame.m_downloadAudio.OnRenamedFile("book1.cab");

            Assert.Equal(0, nComplete);
            Assert.Equal(nFiles, Directory.GetFiles(Mp3Path("")).Length);
        }

        [Fact]
        public void LinksGiveBookAudioAndLessonVideoUrls()
        {
            string strLinks = Path.Combine(Folder, "res", "text", "linkurls.ini");
            // Renaming the 1.2= key removes lesson 1.2's link, which must come back as an empty
            // strThunderUrl on a lesson that still loads.
            File.WriteAllText(strLinks, File.ReadAllText(strLinks).Replace("1.2=", "x="));
            // allLessons is static, so it is cleared before reloading.
            MainFrame.allLessons.Clear();

            LoadConfig.LoadLessons();

            Assert.Equal(new[] { "http://localhost/audio/book1.cab", "http://localhost/audio/book2.cab", "http://localhost/audio/book3.cab", "http://localhost/audio/book4.cab" },
                new[] { LoadConfig.strBook1Audio, LoadConfig.strBook2Audio, LoadConfig.strBook3Audio, LoadConfig.strBook4Audio });
            stLesson lesson;
            lesson.nBook = 2;
            lesson.nLesson = 4;
            Assert.Equal("http://localhost/video/2-4.mp4", ((VideoInfo)MainFrame.allLessons[lesson]).strThunderUrl);
            lesson.nBook = 1;
            lesson.nLesson = 2;
            Assert.Equal("", ((VideoInfo)MainFrame.allLessons[lesson]).strThunderUrl);
        }
    }
}
