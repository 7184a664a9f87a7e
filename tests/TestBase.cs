/*
 * Gives each test a fresh folder under the temp path holding a copy of res and the stub browser,
 * points appdata and Mono's registry path at test locations, clears the browser log variable, and
 * makes the folder the current directory. Tests then start the main window with StartMainFrame and
 * use reflection helpers to read private fields and call private handlers. While a test runs,
 * exceptions from window message handling are recorded instead of ending the process, and Dispose
 * fails the test if one was seen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewConceptEnglish.Tests
{
    /// <summary>
    /// Each test runs in a folder of its own holding a copy of res/ and the stub browser, with
    /// appdata pointed at a folder of its own, as the start command sets them.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        /// <summary>
        /// Found once per process by walking up from the test binaries.
        /// </summary>
        protected static readonly string RepoRoot = FindRepoRoot();
        protected readonly string Folder;
        protected readonly string AppData;
        /// <summary>
        /// Set only by StartMainFrame; Dispose closes it when a test started one.
        /// </summary>
        private MainFrame m_frame;
        /// <summary>
        /// Only the latest exception is kept; any one is enough to fail the test.
        /// </summary>
        private Exception m_threadException;

        protected TestBase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "nce-test-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(RepoRoot, "res"), Path.Combine(Folder, "res"));
            Directory.CreateDirectory(Path.Combine(Folder, "stubs"));
            File.Copy(Path.Combine(RepoRoot, "stubs", "browser.sh"), Path.Combine(Folder, "stubs", "browser.sh"));
            AppData = Path.Combine(Folder, "appdata");
            Directory.CreateDirectory(AppData);
            // Environment variables and the current directory are process-wide, which is why the
            // assembly turns off parallel test runs.
            Environment.SetEnvironmentVariable("appdata", AppData);
            Environment.SetEnvironmentVariable("BROWSER_LOG", null);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(RepoRoot, "stubs", "registry"));
            Directory.SetCurrentDirectory(Folder);
            Application.ThreadException += OnThreadException;
        }

        // An exception in a window's message handling, which would end the program.
        private void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            m_threadException = e.Exception;
        }

        /// <summary>
        /// The main window as Program builds it, shown.
        /// </summary>
        protected MainFrame StartMainFrame()
        {
            m_frame = new MainFrame();
            m_frame.Show();
            // Pumping lets the shown window handle its pending messages before the test reads
            // controls.
            Pump(300);
            return m_frame;
        }

        public void Dispose()
        {
            if (m_frame != null && !m_frame.IsDisposed)
            {
                m_frame.Close();
                // Pumping lets the close messages run while the temp folder is still current.
                Pump(100);
            }
            Directory.SetCurrentDirectory(RepoRoot);
            Application.ThreadException -= OnThreadException;
            // Asserted last so the directory and handler are restored even when this fails.
            Assert.Null(m_threadException);
        }

        protected string Mp3Path(string strFile)
        {
            return Path.Combine(Folder, "res", "mp3", strFile);
        }

        protected static void Pump(int nMilliseconds)
        {
            // A condition that never holds turns WaitFor into a timed message pump; its false
            // result is ignored.
            WaitFor(() => false, nMilliseconds);
        }

        protected static bool WaitFor(Func<bool> done, int nMilliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before each wait, so one already true returns at once;
            // otherwise messages are pumped every 10 ms until it holds or the time runs out.
            while (!done())
            {
                if (watch.ElapsedMilliseconds > nMilliseconds)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        protected static T Get<T>(object obj, string strName)
        {
            // Only fields declared on the object's own runtime type are found; a wrong name yields
            // a null field and throws here.
            return (T)obj.GetType().GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }

        protected static void Call(object obj, string strName, params object[] args)
        {
            obj.GetType().GetMethod(strName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(obj, args);
        }

        private static string FindRepoRoot()
        {
            string strDir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(strDir, "NewConceptEnglish.csproj")))
            {
                // Trimming the separator keeps GetDirectoryName from returning the same folder;
                // with no project file anywhere above, the loop reaches a null directory and
                // Path.Combine throws.
                strDir = Path.GetDirectoryName(strDir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return strDir;
        }

        private static void CopyDirectory(string strFrom, string strTo)
        {
            Directory.CreateDirectory(strTo);
            foreach (string strFile in Directory.GetFiles(strFrom))
            {
                // File.Copy without overwrite is enough because the target folder is brand new.
                File.Copy(strFile, Path.Combine(strTo, Path.GetFileName(strFile)));
            }
            foreach (string strDir in Directory.GetDirectories(strFrom))
            {
                CopyDirectory(strDir, Path.Combine(strTo, Path.GetFileName(strDir)));
            }
        }
    }
}
