/*
 * Drives the lesson page of the main window through its buttons, track bar and private handlers,
 * and checks what the text box, time labels and shared player report. Each test starts a fresh
 * window through TestBase, which gives it its own copy of the resources, so a test may overwrite
 * the lrc file before starting the window. Private members are reached by name with Get and Call,
 * and waits on playback poll with WaitFor so window messages keep being handled.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NewConceptEnglish.Common;
using Veldeno.SimpleRec;
using Xunit;

namespace NewConceptEnglish.Tests
{
    public class StudyPageTests : TestBase
    {
        /// <summary>
        /// The one player instance the page drives; tests read and seek it directly to move
        /// playback without going through the page's controls.
        /// </summary>
        private static SndPlay Music
        {
            get { return SndPlay.Instance; }
        }

        /// <summary>
        /// Casts the box's selected line to Lrc and trims trailing whitespace, so the line ending
        /// kept in sText stays out of comparisons.
        /// </summary>
        private static string SelectedText(OriginalContext page)
        {
            Lrc lrc = (Lrc)Get<CustomRichEdit>(page, "richTextBox1").GetSelectLine();
            return lrc.sText.TrimEnd();
        }

        [Fact]
        public void LessonTextFollowsTheAudio()
        {
            MainFrame frame = StartMainFrame();
            OriginalContext page = frame.m_originalContext;
            RichTextBox text = Get<RichTextBox>(page, "richTextBox1");

            // The text ends with a line break, so Lines holds one empty entry beyond the four
            // lyric lines.
            Assert.Equal(4, text.Lines.Length - 1);
            Assert.Equal(" Then he walks home with his sister.", text.Lines[3]);
            Assert.Equal("00:06", Get<Label>(page, "labelTime2").Text);
            Assert.Equal(30, Get<TrackBar>(page, "trackBar1").Maximum);

            Get<Button>(page, "buttonPlayAndPause").PerformClick();
            // Seek takes milliseconds: 3200 shows as 00:03 on the elapsed label and selects the
            // line whose time covers it.
            Music.Seek(3200);
            Label time = Get<Label>(page, "labelTime1");
            Assert.True(WaitFor(() => SelectedText(page) == "He buys apples, bread and milk." && time.Text == "00:03", 1000));

            // Stop rewinds the player to position 0 rather than only halting it.
            Get<Button>(page, "buttonStop").PerformClick();
            Assert.Equal(0, Music.Position);

            // Play for 300 ms, then pause; the position read after pausing must be above zero and
            // unchanged 300 ms later.
            Get<Button>(page, "buttonPlayAndPause").PerformClick();
            Pump(300);
            Get<Button>(page, "buttonPlayAndPause").PerformClick();
            int nHeld = Music.Position;
            Pump(300);
            Assert.True(nHeld > 0);
            Assert.Equal(nHeld, Music.Position);

            // Starting playback again and then switching to the second tab leaves the player
            // paused.
            Get<Button>(page, "buttonPlayAndPause").PerformClick();
            frame.tabControl1.SelectedIndex = 1;
            Assert.Equal(SndStatus.Paused, Music.Status);

            // Picking another lesson reloads the text and selects its first line, the title.
            frame.listBoxLessons.SelectedIndex = 1;
            Assert.Equal("Lesson 2  My New Bicycle", SelectedText(page));
        }

        [Fact]
        public void LookupOpensTheEncodedUrlInTheBrowser()
        {
            string strLog = Path.Combine(AppData, "browser.log");
            PopupMenu menu = new PopupMenu(new Form());
            // The selection goes straight into the private field, so no text box is needed; it
            // mixes ASCII with a non-ASCII character.
            typeof(PopupMenu).GetField("strSelectText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(menu, "go 好");

            Call(menu, "MenuClickYoudaoDict", null, System.EventArgs.Empty);

            Assert.True(WaitFor(() => File.Exists(strLog), 5000));
            // Every UTF-8 byte of the selection, letters and space included, is expected as a
            // lowercase percent escape.
            Assert.Equal("http://dict.youdao.com/search?q=%67%6f%20%e5%a5%bd", File.ReadAllText(strLog).Trim());
        }

        [Fact]
        public void LrcLinesSkipTagsAndTakeTheFirstOfSeveralTimes()
        {
            // Tag lines without a time and the line with a time but no text are expected to be
            // dropped, leaving two entries.
            File.WriteAllText(Mp3Path("1-1.lrc"), "[ti:Tags]\n[ar:x]\n[00:01.00][00:04.00]Twice\n[00:02.00]\n[00:02.50]Last\n");
            // Read-only even for root, as on read-only media.
            Process.Start("chattr", "+i " + Mp3Path("1-1.lrc")).WaitForExit();
            OriginalContext page;
            try
            {
                page = StartMainFrame().m_originalContext;
            }
            finally
            {
                // Cleared in finally so the file does not stay immutable even if the window fails
                // to start.
                Process.Start("chattr", "-i " + Mp3Path("1-1.lrc")).WaitForExit();
            }

            ArrayList lines = Get<ArrayList>(page, "LrcList");
            Assert.Equal(2, lines.Count);
            // A line with two stamps keeps both in sTime; stored text ends in CRLF, and the box
            // shows each line after a leading space.
            Assert.Equal("[00:01.00][00:04.00]", ((Lrc)lines[0]).sTime);
            Assert.Equal("Twice\r\n", ((Lrc)lines[0]).sText);
            Assert.Equal(" Twice\r\n Last\r\n", Get<RichTextBox>(page, "richTextBox1").Text);
        }

        [Fact]
        public void LineBeforeTheFirstTimeIsTheFirstAndAfterTheLastIsTheLast()
        {
            File.WriteAllText(Mp3Path("1-1.lrc"), "[00:01.00]One\n[00:02]Two\n[00:03.00]Three\n");
            OriginalContext page = StartMainFrame().m_originalContext;
            TrackBar trackBar = Get<TrackBar>(page, "trackBar1");

            Assert.Equal("One", SelectedText(page));
            foreach (int nStep in new[] { 25, 10, 2 })
            {
                // Setting Value raises no Scroll, so the handler is called by hand; the expected
                // lines put 25 after the last stamp, 10 on the stamp without hundredths and 2
                // before the first.
                trackBar.Value = nStep;
                Call(page, "trackBar1_Scroll", trackBar, System.EventArgs.Empty);
                Assert.Equal(nStep == 25 ? "Three" : nStep == 10 ? "Two" : "One", SelectedText(page));
            }
        }

        [Fact]
        public void EndOfAudioRepeatsOrPauses()
        {
            OriginalContext page = StartMainFrame().m_originalContext;
            CheckBox repeat = Get<CheckBox>(page, "checkBoxRepeat");
            Button play = Get<Button>(page, "buttonPlayAndPause");

            play.PerformClick();
            // Length is in seconds and Seek in milliseconds, so this lands 100 ms before the end;
            // with repeat on, playback must wrap under one second and keep working.
            Music.Seek(Music.Length * 1000 - 100);
            Assert.True(WaitFor(() => Music.Position < 1000, 2000));
            Assert.Equal(SndStatus.Working, Music.Status);

            // With repeat off, reaching the end stops playback and the button shows its play
            // caption again.
            repeat.Checked = false;
            Music.Seek(Music.Length * 1000 - 100);
            Assert.True(WaitFor(() => Music.Status != SndStatus.Working, 2000));
            Assert.Equal("播放", play.Text);
        }
    }
}
