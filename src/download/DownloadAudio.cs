/*
 * Runs a borderless form that downloads one book's lesson audio as a cabinet archive through the
 * ThunderHelper2 download engine, then extracts it into the mp3 folder. SetDownloadAudio stores
 * the lesson and calls Init. If ThunderHelper finds the engine installed, Init shows the download
 * panel; if not, it shows a web page and polls every second until the engine appears, then runs
 * Init again. Clicking the download button starts or resumes a task, records lTaskId and the
 * target path, and starts timerDownloading. That timer polls progress and, on state 11, extracts
 * the archive and raises DownloadAudioComplete. CloseThunder clears the shared task state.
 */
using System;
using System.Windows.Forms;
using NewConceptEnglish.Common;
using System.IO;
using CabinetFile;
using mshtml;
using System.Drawing;

namespace NewConceptEnglish.download
{
    public delegate void DownloadAudioBeginHander();
    public delegate void DownloadAudioCompleteHander();

    public class DownloadAudio : Form
    {
        /// <summary>
        /// Raised after a download task is created in buttonDownloadAudio_Click, and also by
        /// OnCreateFile.
        /// </summary>
        public event DownloadAudioBeginHander DownloadAudioBegin;
        /// <summary>
        /// Raised only after an existing archive has been passed to ExtractAll.
        /// </summary>
        public event DownloadAudioCompleteHander DownloadAudioComplete;
        /// <summary>
        /// -1 means no task is active; ThunderHelper2 fills it through ref, and CloseThunder uses
        /// it as its guard.
        /// </summary>
        int lTaskId = -1;
        /// <summary>
        /// Target .cab path of the current task, read by the progress timer when the task finishes.
        /// </summary>
        string strCurDownloadPathName = "";
        /// <summary>
        /// Set only by Init when the engine is installed; while it is null the download button does
        /// nothing.
        /// </summary>
        ThunderHelper m_thunderAgent = null;
        /// <summary>
        /// nBook chooses which archive is fetched; strListBoxText is shown in the title and in the
        /// web page.
        /// </summary>
        VideoInfo m_videoInfo = null;

        private System.ComponentModel.IContainer components = null;
        private Panel panelDownloading;
        private Panel panelDownload;
        private Label labelTitle;
        private Label label3;
        private Button buttonDownloadThunder;
        private Button buttonDownloadAudio;
        private Label label2;
        private Label label1;
        private Timer timerTest;
        private Panel panelDownloadThunder;
        private WebBrowser webBrowser1;
        private Timer timerCheckThunder;
        private Label labelDownloadProcess;
        private ProgressBar progressBar1;
        private Label label5;
        private Timer timerDownloading;

        public DownloadAudio()
        {
            InitializeComponent();
            // 空白页
            webBrowser1.Navigate("about:blank");

        }

        /// <summary>
        /// Does nothing without a task; otherwise it stops the task, shuts down the engine and
        /// clears both the id and the path.
        /// </summary>
        public void CloseThunder()
        {
            if (lTaskId != -1)
            {
                ThunderHelper2.XLStopTask(lTaskId);
                ThunderHelper2.XLUninitDownloadEngine();
                lTaskId = -1;
                strCurDownloadPathName = "";
            }
        }

        private void buttonDownloadThunder_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 点击音频下载按钮
        /// </summary>
        private void buttonDownloadAudio_Click(object sender, EventArgs e)
        {
            if (m_thunderAgent == null)
            {
                return;
            }
            if (m_videoInfo == null)
            {
                return;
            }
            if (!m_thunderAgent.IsHaveThunder())
            {
                System.Windows.Forms.MessageBox.Show("非常抱歉，您的电脑里没有安装迅雷！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The engine must be initialised before any task call; from here on, failure exits
            // must shut it down again.
            if (!ThunderHelper2.XLInitDownloadEngine())
            {
                System.Windows.Forms.MessageBox.Show("非常抱歉，您需要安装最新版本的迅雷！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string url = "";
            string strDownloadFile = "";
            string strMp3Path = PublicUrl.strMp3Path;
            // nBook values 1 to 4 pick a URL and file name, e.g. nBook 2 gives strMp3Path +
            // "book2.cab". Any other value leaves both empty. The path is plain concatenation, so
            // it is right only if strMp3Path ends with a separator.
            if (m_videoInfo.nBook == 1)
            {
                url = LoadConfig.strBook1Audio;
                strDownloadFile = "book1.cab";
            }
            else if (m_videoInfo.nBook == 2)
            {
                url = LoadConfig.strBook2Audio;
                strDownloadFile = "book2.cab";
            }
            else if (m_videoInfo.nBook == 3)
            {
                url = LoadConfig.strBook3Audio;
                strDownloadFile = "book3.cab";
            }
            else if (m_videoInfo.nBook == 4)
            {
                url = LoadConfig.strBook4Audio;
                strDownloadFile = "book4.cab";
            }
            string strPathFile = strMp3Path + strDownloadFile;
            // A finished archive from an earlier run is removed so that the new task writes a
            // fresh file; the partial ".td" file is kept for resuming.
            if (File.Exists(strPathFile))
            {
                File.Delete(strPathFile);
            }
            // 判断是不是已经有下载了一个部分的音频文件
            // 构造临时文件的名称
            int nRet = 268435456;
            string strTargetTmpName = strPathFile + ".td";
            if (File.Exists(strTargetTmpName))
            {
                // If resuming fails, the partial file and its ".cfg" companion are deleted so the
                // new download starts clean.
                nRet = ThunderHelper2.XLContinueTaskFromTdFile(strTargetTmpName, ref this.lTaskId);
                if (nRet != 0)
                {
                    File.Delete(strTargetTmpName);
                    string strCfgName = strTargetTmpName + ".cfg";
                    if (File.Exists(strCfgName))
                    {
                        File.Delete(strCfgName);
                    }
                }

            }
            // Reached when there was no partial file or resuming failed.
            if (nRet != 0)
            {
                nRet = ThunderHelper2.XLURLDownloadToFile(strPathFile, url, "http://www.lessons.example", ref this.lTaskId);
                if (nRet != 0)
                {
                    ThunderHelper2.XLUninitDownloadEngine();
                    return;
                }
            }
            // The path is stored only once a task exists, because the progress timer reads it when
            // the task finishes.
            strCurDownloadPathName = strPathFile;
            panelDownload.Visible = false;
            panelDownloading.Visible = true;
            if (this.DownloadAudioBegin != null)
            {
                this.DownloadAudioBegin();
            }
            timerDownloading.Start();
        }

        private void DownloadAudio_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Must be called before the download button can work, since Init is what sets
        /// m_thunderAgent.
        /// </summary>
        public void SetDownloadAudio(VideoInfo info)
        {
            m_videoInfo = info;
            Init();
        }

        private void Init()
        {
            if (m_videoInfo == null)
            {
                return;
            }
            // Any exception is swallowed, leaving the panels as they were.
            try
            {
                // 初始化
                string strTitle = string.Format("“{0:s}” 音频课程朗读需要下载后才可以正常播放！", m_videoInfo.strListBoxText);
                labelTitle.Text = strTitle;
                label1.Text = "由于下载的音频文件较大，需要使用迅雷进行下载。";
                ThunderHelper agent = new ThunderHelper();
                // The two buttons share one position and label2 and label3 share another, so each
                // branch shows exactly one of each pair.
                if (agent.IsHaveThunder())
                {
                    // 如果有安装迅雷
                    panelDownload.Visible = true;
                    panelDownloadThunder.Visible = false;
                    // 显示“使用迅雷下载”
                    buttonDownloadAudio.Visible = true;
                    buttonDownloadThunder.Visible = false;
                    // 显示 "请不要修改下载音频的文件名和路径！"
                    label2.Visible = true;
                    label3.Visible = false;
                    m_thunderAgent = agent;
                }
                else
                {
                    // 如果没有安装迅雷
                    panelDownloadThunder.Visible = true;
                    panelDownload.Visible = false;
                    // The panels are laid out at other positions in the designer and moved here so
                    // that whichever one is visible sits at the same spot.
                    panelDownloadThunder.Location = new Point(12, 12);
                    // 打开计时器
                    timerCheckThunder.Start();
                    webBrowser1.Navigate("http://www.lessons.example/thunder.html");
                }
                panelDownload.Location = new Point(12, 12);
                panelDownloading.Location = new Point(12, 12);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Switches to the downloading view and raises DownloadAudioBegin; strFileName is ignored,
        /// and timerDownloading is not started.
        /// </summary>
        public void OnCreateFile(string strFileName)
        {
            panelDownload.Visible = false;
            panelDownloading.Visible = true;
            if (this.DownloadAudioBegin != null)
            {
                this.DownloadAudioBegin();
            }
        }

        /// <summary>
        /// Restores the download view. If the renamed file exists under the mp3 folder, it is
        /// extracted there and DownloadAudioComplete is raised.
        /// </summary>
        public void OnRenamedFile(string strNewFileName)
        {
            panelDownload.Visible = true;
            panelDownloading.Visible = false;
            string strMp3Path = PublicUrl.strMp3Path;
            string strNextPathFile = strMp3Path + strNewFileName;
            if (File.Exists(strNextPathFile))
            {
                TCabinetFile cabinetFile = new TCabinetFile();
                cabinetFile.Name = strNextPathFile;
                cabinetFile.OutputDirectory = strMp3Path;
                cabinetFile.ExtractAll();
                // 指示已经下载完成
                if (this.DownloadAudioComplete != null)
                {
                    this.DownloadAudioComplete();
                }
            }

        }

        /// <summary>
        /// Fires for every loaded page, including the initial about:blank. That page has no
        /// "lesson_id" element, so m_videoInfo is not touched while it may still be null.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // 显示课程编号
            IHTMLDocument2 doc = (IHTMLDocument2)webBrowser1.Document.DomDocument;
            // 禁止滚动条
            IHTMLBodyElement body = (IHTMLBodyElement)doc.body;
            body.scroll = "no";
            // 填充课程编号
            IHTMLDocument3 doc3 = (IHTMLDocument3)doc;
            IHTMLElement element = doc3.getElementById("lesson_id");
            if (element != null)
            {
                element.innerText = m_videoInfo.strListBoxText;
            }
        }

        /// <summary>
        /// Ticks every 1000 ms only while the engine is missing. Once the engine is found, Init
        /// runs again and now takes the installed branch.
        /// </summary>
        private void timerCheckThunder_Tick(object sender, EventArgs e)
        {
            ThunderHelper agent = new ThunderHelper();
            if (agent.IsHaveThunder())
            {
                timerCheckThunder.Stop();
                // 重新初始化
                Init();
            }
        }

        /// <summary>
        /// Ticks every 500 ms after a task starts; if the query returns non-zero, that tick does
        /// nothing, progress included.
        /// </summary>
        private void timerDownloading_Tick(object sender, EventArgs e)
        {
            double dTotal = 0;
            double dDownloaded = 0;
            int nState = -1;
            int nRet = ThunderHelper2.XLQueryTaskInfo(lTaskId, ref nState, ref dTotal, ref dDownloaded);
            if (0 == nRet)
            {
                // The timer stops first so no later tick queries a closed task; the path is copied
                // because CloseThunder clears it.
                if (11 == nState)
                {
                    timerDownloading.Stop();
                    string strFileName = strCurDownloadPathName;
                    CloseThunder();
                    string strMp3Path = PublicUrl.strMp3Path;
                    // Extraction, the completion event and the return to the download view happen
                    // only when the archive file exists.
                    if (File.Exists(strFileName))
                    {
                        TCabinetFile cabinetFile = new TCabinetFile();
                        cabinetFile.Name = strFileName;
                        cabinetFile.OutputDirectory = strMp3Path;
                        cabinetFile.ExtractAll();
                        // 指示已经下载完成
                        if (this.DownloadAudioComplete != null)
                        {
                            this.DownloadAudioComplete();
                        }

                        panelDownload.Visible = true;
                        panelDownloading.Visible = false;
                    }
                }
                else if (12 == nState)
                {
                    // 下载失败
                    timerDownloading.Stop();
                    CloseThunder();
                    panelDownload.Visible = true;
                    panelDownloading.Visible = false;
                }
                // For example, 37,460,000 of 100,000,000 bytes gives 37.46, rounded to 37.5, so
                // the label reads 37.5% while the int cast sets the bar to 37. This also runs on
                // the tick that reports state 11 or 12.
                if (0 != dTotal)
                {
                    double dProcess = dDownloaded / dTotal;
                    dProcess *= 100.0;
                    dProcess = System.Math.Round(dProcess, 1);
                    progressBar1.Value = (int)dProcess;
                    string strText = string.Format("下载进度：{0:N1}%", dProcess);
                    this.labelDownloadProcess.Text = strText;
                }
            }
        }

        /// <summary>
        /// Disposes the timers created on the components container, then the form's controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the panels with panelDownloading hidden, and sets timerCheckThunder to 1000 ms
        /// and timerDownloading to 500 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelDownloading = new Panel();
            this.labelDownloadProcess = new Label();
            this.progressBar1 = new ProgressBar();
            this.label5 = new Label();
            this.panelDownload = new Panel();
            this.labelTitle = new Label();
            this.label3 = new Label();
            this.buttonDownloadThunder = new Button();
            this.buttonDownloadAudio = new Button();
            this.label2 = new Label();
            this.label1 = new Label();
            this.timerTest = new Timer(this.components);
            this.panelDownloadThunder = new Panel();
            this.webBrowser1 = new WebBrowser();
            this.timerCheckThunder = new Timer(this.components);
            this.timerDownloading = new Timer(this.components);
            this.panelDownloading.SuspendLayout();
            this.panelDownload.SuspendLayout();
            this.panelDownloadThunder.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDownloading
            // 
            this.panelDownloading.Controls.Add(this.labelDownloadProcess);
            this.panelDownloading.Controls.Add(this.progressBar1);
            this.panelDownloading.Controls.Add(this.label5);
            this.panelDownloading.Location = new Point(733, 12);
            this.panelDownloading.Name = "panelDownloading";
            this.panelDownloading.Size = new Size(719, 554);
            this.panelDownloading.TabIndex = 9;
            this.panelDownloading.Visible = false;
            // 
            // labelDownloadProcess
            // 
            this.labelDownloadProcess.AutoSize = true;
            this.labelDownloadProcess.Font = new Font("SimSun", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.labelDownloadProcess.Location = new Point(18, 110);
            this.labelDownloadProcess.Name = "labelDownloadProcess";
            this.labelDownloadProcess.Size = new Size(104, 16);
            this.labelDownloadProcess.TabIndex = 13;
            this.labelDownloadProcess.Text = "下载进度：0%";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new Point(18, 65);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(624, 23);
            this.progressBar1.TabIndex = 11;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("SimSun", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new Point(15, 22);
            this.label5.Name = "label5";
            this.label5.Size = new Size(136, 16);
            this.label5.TabIndex = 12;
            this.label5.Text = "正在下载，请稍候";
            // 
            // panelDownload
            // 
            this.panelDownload.Controls.Add(this.labelTitle);
            this.panelDownload.Controls.Add(this.label3);
            this.panelDownload.Controls.Add(this.buttonDownloadThunder);
            this.panelDownload.Controls.Add(this.buttonDownloadAudio);
            this.panelDownload.Controls.Add(this.label2);
            this.panelDownload.Controls.Add(this.label1);
            this.panelDownload.Location = new Point(733, 349);
            this.panelDownload.Name = "panelDownload";
            this.panelDownload.Size = new Size(725, 540);
            this.panelDownload.TabIndex = 8;
            // 
            // labelTitle
            // 
            this.labelTitle.Font = new Font("SimSun", 12F);
            this.labelTitle.Location = new Point(3, 6);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(606, 59);
            this.labelTitle.TabIndex = 11;
            this.labelTitle.Text = "课程 XXX 教学视频需要下载后才可以播放，";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("SimSun", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.label3.ForeColor = Color.Black;
            this.label3.Location = new Point(3, 134);
            this.label3.Name = "label3";
            this.label3.Size = new Size(467, 16);
            this.label3.TabIndex = 10;
            this.label3.Text = "您的电脑里没有安装迅雷软件，您需要安装后，再进行下载！";
            // 
            // buttonDownloadThunder
            // 
            this.buttonDownloadThunder.Location = new Point(6, 198);
            this.buttonDownloadThunder.Name = "buttonDownloadThunder";
            this.buttonDownloadThunder.Size = new Size(129, 39);
            this.buttonDownloadThunder.TabIndex = 9;
            this.buttonDownloadThunder.Text = "下载迅雷软件";
            this.buttonDownloadThunder.UseVisualStyleBackColor = true;
            this.buttonDownloadThunder.Click += new EventHandler(this.buttonDownloadThunder_Click);
            // 
            // buttonDownloadAudio
            // 
            this.buttonDownloadAudio.Location = new Point(6, 198);
            this.buttonDownloadAudio.Name = "buttonDownloadAudio";
            this.buttonDownloadAudio.Size = new Size(129, 39);
            this.buttonDownloadAudio.TabIndex = 8;
            this.buttonDownloadAudio.Text = "使用迅雷下载";
            this.buttonDownloadAudio.UseVisualStyleBackColor = true;
            this.buttonDownloadAudio.Click += new EventHandler(this.buttonDownloadAudio_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("SimSun", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.label2.ForeColor = Color.DarkRed;
            this.label2.Location = new Point(3, 134);
            this.label2.Name = "label2";
            this.label2.Size = new Size(297, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "请不要修改下载音频的文件名和路径！";
            // 
            // label1
            // 
            this.label1.Font = new Font("SimSun", 12F);
            this.label1.Location = new Point(3, 80);
            this.label1.Name = "label1";
            this.label1.Size = new Size(449, 44);
            this.label1.TabIndex = 6;
            this.label1.Text = "由于下载的音频文件较大，需要使用迅雷进行下载。";
            // 
            // panelDownloadThunder
            // 
            this.panelDownloadThunder.Controls.Add(this.webBrowser1);
            this.panelDownloadThunder.Location = new Point(12, 12);
            this.panelDownloadThunder.Name = "panelDownloadThunder";
            this.panelDownloadThunder.Size = new Size(659, 492);
            this.panelDownloadThunder.TabIndex = 10;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.Location = new Point(0, 0);
            this.webBrowser1.MinimumSize = new Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new Size(659, 492);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // timerCheckThunder
            // 
            this.timerCheckThunder.Interval = 1000;
            this.timerCheckThunder.Tick += new EventHandler(this.timerCheckThunder_Tick);
            // 
            // timerDownloading
            // 
            this.timerDownloading.Interval = 500;
            this.timerDownloading.Tick += new EventHandler(this.timerDownloading_Tick);
            // 
            // DownloadAudio
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1324, 520);
            this.Controls.Add(this.panelDownloadThunder);
            this.Controls.Add(this.panelDownloading);
            this.Controls.Add(this.panelDownload);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "DownloadAudio";
            this.Text = "DownloadAudio";
            this.Load += new EventHandler(this.DownloadAudio_Load);
            this.panelDownloading.ResumeLayout(false);
            this.panelDownloading.PerformLayout();
            this.panelDownload.ResumeLayout(false);
            this.panelDownload.PerformLayout();
            this.panelDownloadThunder.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
