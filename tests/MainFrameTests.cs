/*
 * Checks start-up from the test data: the first book's three lessons are listed, lesson 1 is
 * selected and its text shown. Further cases cover LoadConfig's rules for gaps in lesson sections
 * and missing book files, and Ini's case-insensitive lookups with empty results.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NewConceptEnglish.Common;
using Xunit;

namespace NewConceptEnglish.Tests
{
    public class MainFrameTests : TestBase
    {
        [Fact]
        public void StartListsBookOneAndShowsTheFirstLessonText()
        {
            MainFrame frame = StartMainFrame();

            string[] items = frame.listBoxLessons.Items.Cast<object>().Select(o => o.ToString()).ToArray();
            Assert.Equal(new[] { "lesson1  A Day at the Market", "lesson2  My New Bicycle", "lesson3  The Rainy Morning" }, items);
            Assert.Equal(0, frame.listBoxLessons.SelectedIndex);
            Assert.True(frame.m_originalContext.Visible);
            Assert.Contains("Tom goes to the market on Sunday.", Get<RichTextBox>(frame.m_originalContext, "richTextBox1").Text);
        }

        [Fact]
        public void LoadLessonsSkipsOneMissingLessonStopsAtTwoAndSkipsMissingBooks()
        {
            string strText = Path.Combine(Folder, "res", "text");
            File.Delete(Path.Combine(strText, "book2.ini"));
            // Lesson 2 alone is missing and is skipped. Lesson 4 has no title and lesson 5 is
            // absent, two misses in a row, so lesson 6 is never read. Book 2's file is deleted,
            // yet book 3 still loads.
            File.WriteAllText(Path.Combine(strText, "book1.ini"),
                "[lesson1]\ntitle=One\n[lesson3]\nTitle = Three\n[lesson4]\nfilename=no-title.mp4\n[lesson6]\ntitle=Six\n");
            File.WriteAllText(Path.Combine(strText, "book3.ini"), "[lesson2]\ntitle=Two\n");
            MainFrame.allLessons.Clear();

            LoadConfig.LoadLessons();

            Assert.Equal(new[] { "1.1", "1.3", "3.2" }, MainFrame.allLessons.Keys.Cast<stLesson>()
                .Select(l => l.nBook + "." + l.nLesson).OrderBy(s => s).ToArray());
            stLesson three;
            three.nBook = 1;
            three.nLesson = 3;
            VideoInfo info = (VideoInfo)MainFrame.allLessons[three];
            // The list text joins the section name and the title with two spaces, and a missing
            // filename key gives an empty string.
            Assert.Equal("lesson3  Three", info.strListBoxText);
            Assert.Equal("", info.strVideoFileName);
        }

        [Fact]
        public void IniReadsSectionsAndKeysWithoutCaseAndGivesEmptyForMissing()
        {
            string strFile = Path.Combine(Folder, "a.ini");
            // top=x sits before any section, and the second name line repeats Name in another
            // case, so the first trimmed value is the one read.
            File.WriteAllText(strFile, "top=x\n[Main]\n  Name = 新概念 \nname=second\n");
            Ini ini = new Ini(strFile);

            Assert.Equal("新概念", ini.ReadValue("main", "NAME"));
            Assert.Equal("", ini.ReadValue("main", "missing"));
            Assert.Equal("", ini.ReadValue("other", "name"));
            // An empty section name finds nothing, so keys above the first header cannot be read
            // at all.
            Assert.Equal("", ini.ReadValue("", "top"));
        }
    }
}
