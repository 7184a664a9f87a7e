/*
 * Builds the main window and routes a lesson choice to every page. The constructor fills the
 * shared allLessons table, embeds the page forms in the tabs and restores the saved lesson. After
 * that, choosing a book calls ShowBook, which refills the lesson list. A lesson selection or a
 * finished download calls ShowLesson, which saves the choice, picks the study page and feeds each
 * page. ShowPages keeps only the selected tab's page visible.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NewConceptEnglish.Common;
using NewConceptEnglish.download;

namespace NewConceptEnglish
{
    /// <summary>
    /// 主窗口：左边选择册和课文，右边是原文、翻译、讲解和视频页
    /// </summary>
    public class MainFrame : Form
    {
        /// <summary>
        /// 所有课文，stLesson → VideoInfo，由 LoadConfig.LoadLessons 填入
        /// </summary>
        public static Hashtable allLessons = new Hashtable();

        private ComboBox comboBoxBook;
        internal IconListBox listBoxLessons;
        internal TabControl tabControl1;
        private TabPage tabPageOriginal;
        private TabPage tabPageTranslation;
        private TabPage tabPageDetail;
        private TabPage tabPageVideo;

        internal OriginalContext m_originalContext = new OriginalContext();
        internal DownloadAudio m_downloadAudio = new DownloadAudio();
        internal TranslationPage m_translationPage = new TranslationPage();
        internal TranslationPage m_detailPage = new TranslationPage();
        internal DownloadVideo m_downloadVideo = new DownloadVideo();

        private ContextDAL m_contextDAL = new ContextDAL();
        private DetailDAL m_detailDAL = new DetailDAL();
        private ixdanoData m_data = new ixdanoData();
        private FileSystemWatcher m_audioWatcher;
        // 原文标签页当前的页面：原文页或音频下载页
        private Form m_studyPage;
        // 册号和课号，与 comboBoxBook、listBoxLessons 的项一一对应
        private ArrayList m_books = new ArrayList();
        private ArrayList m_lessons = new ArrayList();

        public MainFrame()
        {
            InitializeComponent();

            // allLessons is static and shared by every window, so it is emptied before this
            // window's load.
            allLessons.Clear();
            LoadConfig.LoadLessons();

            // Both study pages sit in the same tab; ShowPages shows whichever one m_studyPage
            // names.
            AddPage(tabPageOriginal, m_originalContext);
            AddPage(tabPageOriginal, m_downloadAudio);
            AddPage(tabPageTranslation, m_translationPage);
            AddPage(tabPageDetail, m_detailPage);
            AddPage(tabPageVideo, m_downloadVideo);
            // A finished audio or video download re-runs ShowLesson, which checks the files again
            // and can swap the download page for the text page.
            m_downloadAudio.DownloadAudioComplete += new DownloadAudioCompleteHander(ShowLesson);
            m_downloadVideo.DownloadVideoComplete += new DownloadVideo.DownloadVideoCompleteHander(ShowLesson);

            // 迅雷把下载中的文件保存为 <文件>.td，下载完成后改名为 <文件>；GetFullPath 换成本机的路径分隔符
            m_audioWatcher = new FileSystemWatcher(Path.GetFullPath(PublicUrl.strMp3Path), "*.td");
            // SynchronizingObject raises the watcher's events on this window's thread, so the
            // handlers may touch controls.
            m_audioWatcher.SynchronizingObject = this;
            m_audioWatcher.Created += delegate(object sender, FileSystemEventArgs e) { m_downloadAudio.OnCreateFile(e.Name); };
            // e.Name is the new name, for example book1.cab after book1.cab.td is renamed.
            m_audioWatcher.Renamed += delegate(object sender, RenamedEventArgs e) { m_downloadAudio.OnRenamedFile(e.Name); };
            m_audioWatcher.EnableRaisingEvents = true;

            // Only books 1 to 4 that have at least one lesson get an entry, so m_books maps a
            // combo index to a book number; if book 2 had no lessons, index 1 would be book 3.
            for (int nBook = 1; nBook <= 4; nBook++)
            {
                if (GetLessons(nBook).Count > 0)
                {
                    m_books.Add(nBook);
                    comboBoxBook.Items.Add(string.Format("第{0:D}册", nBook));
                }
            }

            // 打开上次学习的课文 "book.lesson"，没有时打开第一课
            string[] strParts = m_data.CurStudyLesson.Split('.');
            int nLastBook;
            int nLastLesson;
            // A value that does not parse, such as "0" with a single part, or a book not in
            // m_books, resets both numbers to 0, which the IndexOf lookups below treat as not
            // found.
            if (strParts.Length != 2 || !int.TryParse(strParts[0], out nLastBook) || !int.TryParse(strParts[1], out nLastLesson)
                || !m_books.Contains(nLastBook))
            {
                nLastBook = 0;
                nLastLesson = 0;
            }
            if (m_books.Count > 0)
            {
                // IndexOf gives -1 for book 0, so Math.Max picks the first book; ShowBook does the
                // same for lesson 0.
                int nBookIndex = Math.Max(0, m_books.IndexOf(nLastBook));
                comboBoxBook.SelectedIndex = nBookIndex;
                ShowBook((int)m_books[nBookIndex], nLastLesson);
                ShowLesson();
            }
            // The handlers are attached last, so the start-up selections above run ShowBook and
            // ShowLesson once, by the direct calls, and not again through events.
            this.comboBoxBook.SelectedIndexChanged += new EventHandler(this.comboBoxBook_SelectedIndexChanged);
            this.listBoxLessons.SelectedIndexChanged += new EventHandler(this.listBoxLessons_SelectedIndexChanged);
        }

        private void InitializeComponent()
        {
            this.comboBoxBook = new ComboBox();
            this.listBoxLessons = new IconListBox();
            this.tabControl1 = new TabControl();
            this.tabPageOriginal = new TabPage();
            this.tabPageTranslation = new TabPage();
            this.tabPageDetail = new TabPage();
            this.tabPageVideo = new TabPage();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxBook
            // 
            this.comboBoxBook.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxBook.Location = new Point(8, 8);
            this.comboBoxBook.Name = "comboBoxBook";
            this.comboBoxBook.Size = new Size(220, 20);
            this.comboBoxBook.TabIndex = 0;
            // 
            // listBoxLessons
            // 
            this.listBoxLessons.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.listBoxLessons.Location = new Point(8, 36);
            this.listBoxLessons.Name = "listBoxLessons";
            this.listBoxLessons.Size = new Size(220, 560);
            this.listBoxLessons.TabIndex = 1;
            this.listBoxLessons.ItemHeight = 22;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Controls.Add(this.tabPageOriginal);
            this.tabControl1.Controls.Add(this.tabPageTranslation);
            this.tabControl1.Controls.Add(this.tabPageDetail);
            this.tabControl1.Controls.Add(this.tabPageVideo);
            this.tabControl1.Location = new Point(236, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(724, 588);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageOriginal
            // 
            this.tabPageOriginal.Name = "tabPageOriginal";
            this.tabPageOriginal.Text = "课文";
            // 
            // tabPageTranslation
            // 
            this.tabPageTranslation.Name = "tabPageTranslation";
            this.tabPageTranslation.Text = "翻译";
            // 
            // tabPageDetail
            // 
            this.tabPageDetail.Name = "tabPageDetail";
            this.tabPageDetail.Text = "讲解";
            // 
            // tabPageVideo
            // 
            this.tabPageVideo.Name = "tabPageVideo";
            this.tabPageVideo.Text = "视频";
            // 
            // MainFrame
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(968, 604);
            this.Controls.Add(this.comboBoxBook);
            this.Controls.Add(this.listBoxLessons);
            this.Controls.Add(this.tabControl1);
            this.Name = "MainFrame";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "新概念英语";
            this.FormClosing += new FormClosingEventHandler(this.MainFrame_FormClosing);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        // 把无边框的页面窗口放进标签页
        private static void AddPage(TabPage tabPage, Form page)
        {
            // A Form must stop being top level before it can be added as a child control; Dock
            // fill makes it resize with the tab.
            page.TopLevel = false;
            page.Dock = DockStyle.Fill;
            tabPage.Controls.Add(page);
        }

        // 只显示选中的标签页里的页面。Mono 隐藏标签页时不通知其中的窗口，所以直接隐藏它们，
        // 让原文页暂停播放、翻译页卸下鼠标钩子
        private void ShowPages()
        {
            TabPage selected = tabControl1.SelectedTab;
            // The study pages share a tab, so each one is shown only when that tab is selected and
            // it is m_studyPage; while m_studyPage is null, both stay hidden.
            m_originalContext.Visible = selected == tabPageOriginal && m_studyPage == m_originalContext;
            m_downloadAudio.Visible = selected == tabPageOriginal && m_studyPage == m_downloadAudio;
            m_translationPage.Visible = selected == tabPageTranslation;
            m_detailPage.Visible = selected == tabPageDetail;
            m_downloadVideo.Visible = selected == tabPageVideo;
        }

        // 一册的课号，按课号排序
        private static ArrayList GetLessons(int nBook)
        {
            ArrayList lessons = new ArrayList();
            // Every key in the table is scanned, whatever the book; Sort then orders the boxed
            // lesson numbers in ascending order.
            foreach (stLesson lesson in allLessons.Keys)
            {
                if (lesson.nBook == nBook)
                {
                    lessons.Add(lesson.nLesson);
                }
            }
            lessons.Sort();
            return lessons;
        }

        // 列出一册的课文，并选中其中一课（不在这册时选第一课）
        private void ShowBook(int nBook, int nLesson)
        {
            listBoxLessons.Items.Clear();
            m_lessons = GetLessons(nBook);
            foreach (int n in m_lessons)
            {
                stLesson lesson;
                lesson.nBook = nBook;
                lesson.nLesson = n;
                // The key is rebuilt from the two numbers; because stLesson compares by field
                // values, it finds the stored VideoInfo.
                VideoInfo info = (VideoInfo)allLessons[lesson];
                listBoxLessons.Items.Add(new IconListBoxItem(info.strListBoxText, null, info));
            }
            // A lesson not in this book gives -1, so the first lesson is chosen. Once the handler
            // is attached, setting the index runs ShowLesson.
            listBoxLessons.SelectedIndex = Math.Max(0, m_lessons.IndexOf(nLesson));
        }

        // 在各页显示选中的课文，并记住它
        private void ShowLesson()
        {
            IconListBoxItem item = listBoxLessons.SelectedItem as IconListBoxItem;
            // With no selected item, such as when the list is empty, nothing is shown or saved.
            if (item == null)
            {
                return;
            }
            VideoInfo info = (VideoInfo)item.Param;
            // The key takes the lesson number from m_lessons at the list index, which relies on
            // the list and m_lessons being in the same order; the third lesson of book 2, lesson
            // 4, gives "2.4".
            string strKey = string.Format("{0:d}.{1:d}", info.nBook, m_lessons[listBoxLessons.SelectedIndex]);
            m_data.CurStudyLesson = strKey;

            // 音频或歌词不在时，原文页换成音频下载页
            string strMp3 = PublicUrl.strMp3Path + info.strAudioName;
            // The lyric name is the audio name with .lrc, so 1-3.mp3 needs 1-3.lrc; if either file
            // is absent, the download page is used.
            string strLrc = PublicUrl.strMp3Path + Path.GetFileNameWithoutExtension(info.strAudioName) + ".lrc";
            if (File.Exists(strMp3) && File.Exists(strLrc))
            {
                m_studyPage = m_originalContext;
                m_originalContext.SetFile(info.strAudioName);
            }
            else
            {
                m_studyPage = m_downloadAudio;
                m_downloadAudio.SetDownloadAudio(info);
            }
            // Runs right after m_studyPage changes, so the newly chosen study page appears at once
            // when its tab is selected.
            ShowPages();

            // Each DAL call returns a file path; for a lesson with no row, the path names no
            // existing file.
            m_translationPage.SetPathName(m_contextDAL.GetOriginalContext(strKey));
            m_detailPage.SetPathName(m_detailDAL.GetOriginalDetail(strKey));

            m_downloadVideo.SetDownloadVideo(info);
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowPages();
        }

        private void comboBoxBook_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowBook((int)m_books[comboBoxBook.SelectedIndex], 0);
        }

        private void listBoxLessons_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowLesson();
        }

        private void MainFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Events are switched off first, so the watcher stops calling into the download page
            // while the downloads are closed.
            m_audioWatcher.EnableRaisingEvents = false;
            m_downloadAudio.CloseThunder();
            m_downloadVideo.CloseThunder();
        }
    }
}
