/*
 * Checks the translation, notes and settings paths against the SQLite files the program reads. The
 * lesson's context and detail blobs must be written out as .mht files byte for byte, and a lesson
 * with no rows sends both web pages to a path with no file. The chosen lesson must be restored at
 * the next start, and a setting written twice must stay one row. NavigationRecorder wraps a
 * WebBrowser's private host object in a remoting proxy to log each address the page is sent to.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Xunit;

namespace NewConceptEnglish.Tests
{
    public class PagesTests : TestBase
    {
        /// <summary>
        /// Reads one blob straight from context.db, with the key bound as a parameter, for
        /// byte-by-byte comparison with the files the pages write.
        /// </summary>
        private byte[] Blob(string strSql, string strKey)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(Folder, "res", "db", "context.db")))
            {
                conn.Open();
                SQLiteCommand command = new SQLiteCommand(strSql, conn);
                command.Parameters.AddWithValue("@Key", strKey);
                return (byte[])command.ExecuteScalar();
            }
        }

        [Fact]
        public void TranslationAndNotesOfTheLessonAreWrittenAsMht()
        {
            MainFrame frame = StartMainFrame();
            // Each tab is selected in turn, ending on the text tab, with Pump between changes so
            // that each shown page handles its messages.
            foreach (int nTab in new[] { 1, 2, 3, 0 })
            {
                frame.tabControl1.SelectedIndex = nTab;
                Pump(50);
            }

            string strTmp = Path.Combine(AppData, "ixdano", "tmpdata");
            string[] contexts = Directory.GetFiles(strTmp, "context*.mht");
            string[] details = Directory.GetFiles(strTmp, "detail*.mht");
            // Exactly one file of each kind must exist in tmpdata after all the tab changes.
            Assert.Single(contexts);
            Assert.Single(details);
            Assert.Equal(Blob("SELECT lesson_context FROM lesson WHERE lesson_index=@Key", "1.1"), File.ReadAllBytes(contexts[0]));
            Assert.Equal(Blob("SELECT lesson_detail FROM lesson_detail WHERE lesson_index=@Key", "1.1"), File.ReadAllBytes(details[0]));
        }

        /// <summary>
        /// Mono's WebBrowser has no engine here and keeps no address: this stands between the page's
        /// WebBrowser and Mono's engine and records the addresses that the page is sent to.
        /// </summary>
        private class NavigationRecorder : RealProxy
        {
            /// <summary>
            /// The real host object that every intercepted call is forwarded to.
            /// </summary>
            private readonly object m_target;
            /// <summary>
            /// Shared with the caller of Attach and with any nested recorder, so all addresses land
            /// in one list.
            /// </summary>
            private readonly List<string> m_urls;

            /// <summary>
            /// base(type) builds a proxy that looks like the given type; RealProxy requires that
            /// type to be an interface or a MarshalByRefObject.
            /// </summary>
            private NavigationRecorder(System.Type type, object target, List<string> urls) : base(type)
            {
                m_target = target;
                m_urls = urls;
            }

            public static List<string> Attach(WebBrowser browser)
            {
                // webHost is a private field of Mono's WebBrowserBase, reached only through
                // reflection.
                FieldInfo host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.Instance | BindingFlags.NonPublic);
                List<string> urls = new List<string>();
                // The transparent proxy replaces the host, so every call the WebBrowser makes on
                // it goes through Invoke below.
                host.SetValue(browser, new NavigationRecorder(host.FieldType, host.GetValue(browser), urls).GetTransparentProxy());
                return urls;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // Go carries the address as its first argument; it is logged before the call is
                // forwarded.
                if (call.MethodName == "Go")
                {
                    m_urls.Add((string)call.Args[0]);
                }
                // Every call, recorded or not, reaches the real object with the same arguments, so
                // the browser behaves as before.
                object ret = call.MethodBase.Invoke(m_target, call.Args);
                // The navigation object returned by this getter is wrapped too, so Go calls made
                // on it land in the same list.
                if (call.MethodName == "get_Navigation")
                {
                    ret = new NavigationRecorder(((MethodInfo)call.MethodBase).ReturnType, ret, m_urls).GetTransparentProxy();
                }
                // The result goes back to the caller as a ReturnMessage without out arguments.
                return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void LessonWithoutTranslationShowsNoOtherLessonsDocument()
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(Folder, "res", "db", "context.db")))
            {
                conn.Open();
                // Deleting lesson 1.2 from both tables leaves the DALs with no row for it.
                new SQLiteCommand("DELETE FROM lesson WHERE lesson_index='1.2'; DELETE FROM lesson_detail WHERE lesson_index='1.2';", conn).ExecuteNonQuery();
            }
            MainFrame frame = StartMainFrame();
            // The recorders are attached after start-up, so the navigation for lesson 1 is not
            // counted, only what the selection below causes.
            List<string> contexts = NavigationRecorder.Attach(Get<WebBrowser>(frame.m_translationPage, "webBrowser1"));
            List<string> details = NavigationRecorder.Attach(Get<WebBrowser>(frame.m_detailPage, "webBrowser1"));

            // Selecting lesson 2 runs ShowLesson once, so exactly one address per page is
            // expected.
            frame.listBoxLessons.SelectedIndex = 1;

            Assert.Single(contexts);
            Assert.Single(details);
            // Backslashes are turned into '/' so that the address can be compared with
            // Path.Combine's output; it points into tmpdata, yet the asserts below require that no
            // file exists there.
            Assert.StartsWith(Path.Combine(AppData, "ixdano", "tmpdata"), contexts[0].Replace('\\', '/'));
            Assert.False(File.Exists(contexts[0]));
            Assert.False(File.Exists(details[0]));
        }

        [Fact]
        public void ChosenLessonIsOpenedAtTheNextStart()
        {
            MainFrame frame = StartMainFrame();
            // Book index 1 and lesson index 2 select lesson 2.4, whose key ShowLesson stores; a
            // new ixdanoData reads it back after Close.
            Get<ComboBox>(frame, "comboBoxBook").SelectedIndex = 1;
            frame.listBoxLessons.SelectedIndex = 2;
            frame.Close();
            Assert.Equal("2.4", new ixdanoData().CurStudyLesson);

            // A second window reads the stored key and must select the same book and lesson.
            frame = StartMainFrame();

            Assert.Equal(1, Get<ComboBox>(frame, "comboBoxBook").SelectedIndex);
            Assert.Equal("lesson4  Dinner for Six", frame.listBoxLessons.SelectedItem.ToString());
        }

        [Fact]
        public void MissingLessonGivesAPathOfNoFile()
        {
            // Key 9.9 has no row, yet both DALs still return a path, under AppData, that names no
            // file.
            string strContext = new ContextDAL().GetOriginalContext("9.9");
            string strDetail = new DetailDAL().GetOriginalDetail("9.9");

            Assert.StartsWith(AppData, strContext);
            Assert.False(File.Exists(strContext));
            Assert.False(File.Exists(strDetail));
        }

        [Fact]
        public void SettingsUpdateOneRowInsertOnceAndDefaultWhenMissing()
        {
            // A fresh settings store gives "0" for the saved lesson, and a missing key returns the
            // caller's default.
            Assert.Equal("0", new ixdanoData().CurStudyLesson);
            xueyingyuDAL dal = new xueyingyuDAL();
            Assert.Equal("none", dal.GetUserInfoByKey("UpdateTime", "none"));

            // Two writes to one key must both succeed and leave a single row holding the last
            // value, which COUNT(*) checks directly.
            Assert.True(dal.SetUserInfoByKey("UpdateTime", "1"));
            Assert.True(dal.SetUserInfoByKey("UpdateTime", "2"));

            Assert.Equal("2", dal.GetUserInfoByKey("UpdateTime", "none"));
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(AppData, "ixdano", "ixdano.db")))
            {
                conn.Open();
                Assert.Equal(1L, new SQLiteCommand("SELECT COUNT(*) FROM nce WHERE userinfo='UpdateTime'", conn).ExecuteScalar());
            }
        }
    }
}
