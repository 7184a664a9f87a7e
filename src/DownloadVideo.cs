/*
 * Drives downloading a video lesson through an external download engine and shows its progress. A
 * caller passes the item to SetDownloadVideo, and Init then checks whether ThunderHelper finds the
 * download tool. If it does, Init shows the prompt panel with its button. If it does not, Init
 * shows a web page and polls once a second, rerunning Init once the tool appears. The button
 * starts or resumes a task, stores its id in lTaskId and starts a 500 ms timer. That timer updates
 * the progress display, and on finish or failure releases the task through CloseThunder. Only the
 * first element of m_arrayDownloadObj is ever used.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Cache;
using System.Collections;
using System.Drawing;
using NewConceptEnglish.Common;

namespace NewConceptEnglish
{
    /// <summary>
    /// 视频课程下载
    /// </summary>
    public partial class DownloadVideo : Form
    {
        /// <summary>
        /// Id of the running engine task. -1 means no task is held, which is what CloseThunder
        /// tests before stopping anything.
        /// </summary>
        int lTaskId = -1;
        public delegate void DownloadVideoBeginHander();
        public delegate void DownloadVideoCompleteHander();
        /// <summary>
        /// Raised just after a task starts. DownloadVideoComplete is raised only when the status
        /// poll reports success, never on failure.
        /// </summary>
        public event DownloadVideoBeginHander DownloadVideoBegin;
        public event DownloadVideoCompleteHander DownloadVideoComplete;
       
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DownloadVideo()
        {
            InitializeComponent();
            // This constructor leaves m_arrayDownloadObj null, so the button click does nothing
            // until SetDownloadVideo supplies an item.
            webBrowser1.Navigate("about:blank");
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info"></param>
        public DownloadVideo(VideoInfo info)
        {
            // The item is wrapped in a one-element list so every path can read index 0. Init is
            // not called here, so the panels keep their designer state until SetDownloadVideo
            // runs.
            ArrayList arrayDownload = new ArrayList();
            arrayDownload.Add(info);
            m_arrayDownloadObj = arrayDownload;


            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="objDownloadFile"></param>
        public DownloadVideo(ArrayList objDownloadFile)
        {
            m_arrayDownloadObj = objDownloadFile;

            InitializeComponent();
        }
        
        /// <summary>
        /// 设置下载文件
        /// </summary>
        /// <param name="info"></param>
        public void SetDownloadVideo(VideoInfo info)
        {
            ArrayList arrayDownload = new ArrayList();
            arrayDownload.Add(info);
            m_arrayDownloadObj = arrayDownload; 
            
            // Init is the only place that sets m_thunderAgent, so this call must come before the
            // button can work.
            Init();
        }

        /// <summary>
        /// 关闭迅雷
        /// </summary>
        public void CloseThunder()
        {
            // Guarded by lTaskId so repeated calls, for example after the timer already closed the
            // task, skip stopping and uninitialising again.
            if (-1 != lTaskId)
            {
                ThunderHelper2.XLStopTask(lTaskId);
                ThunderHelper2.XLUninitDownloadEngine();
                lTaskId = -1;
            }            
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                // An empty or null list leaves label4 with its designer text.
                if (null != m_arrayDownloadObj && m_arrayDownloadObj.Count > 0)
                {
                    VideoInfo info = (VideoInfo)m_arrayDownloadObj[0];
                    string str = string.Format("“{0:s}” 视频课程需要下载后才可以正常播放！",
                                               info.strListBoxText);
                    label4.Text = str;
                }

                label1.Text = "由于下载的视频文件较大，需要使用迅雷进行下载。";

                //判断是否安装了迅雷
                ThunderHelper thunder = new ThunderHelper(); 
                if (thunder.IsHaveThunder())
                {
                    panelDownload.Location = new Point(12, 12);
                    panelDownload.Visible = true;
                    panelDownloadThunder.Visible = false;
                    buttonDownloadVideo.Visible = true;
                    label2.Visible = true;
                    label3.Visible = false; 
                    m_thunderAgent = thunder;
                }
                else
                {
                    // Without the tool, the prompt panel is hidden and the timer keeps checking
                    // until installation is detected.
                    panelDownloadThunder.Location = new Point(12, 12);
                    panelDownloadThunder.Visible = true;
                    panelDownload.Visible = false;
                    timerCheckThunder.Start();
                    webBrowser1.Navigate("http://www.ixdano.example/thunder.html");
                }

                // The progress panel is moved onto the same spot as the other panels, so the click
                // handler only has to swap visibility.
                panelDownloading.Location = new Point(12, 12);
            }
            catch (Exception )
            {
                
            }
        }

        /// <summary>
        /// Set by Init only when the tool was found. It stays null otherwise, and the click handler
        /// returns early on null.
        /// </summary>
        private ThunderHelper m_thunderAgent = null;
        private ArrayList m_arrayDownloadObj = null;

        private void buttonDownloadVideo_Click(object sender, EventArgs e)
        {
            if (null == m_thunderAgent)
                return;

            if (null == m_arrayDownloadObj)
                return;

            // The check is repeated at click time because the tool may have been removed after
            // Init ran.
            if (false == m_thunderAgent.IsHaveThunder())
            {
                MessageBox.Show("非常抱歉，您的电脑里没有安装迅雷！",
                                    "错误",MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                return;
            }

            //如果不是最新版本的迅雷
            if (false == ThunderHelper2.XLInitDownloadEngine())
            {
                MessageBox.Show("非常抱歉，您需要安装最新版本的迅雷！",
                                    "错误", MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                return;
            }

            if (m_arrayDownloadObj.Count == 0)
                return;

            //获取第一个元素来下载
            VideoInfo info = (VideoInfo)m_arrayDownloadObj[0];
            string strxunlei = info.strThunderUrl;
            string strVideoFileName = info.strVideoFileName;
            string strPath = info.strVideoPath;

            // Path and name are joined with no separator, so strVideoPath must already end with
            // one, e.g. "D:\v\" + "a.mp4".
            string filename = strPath + strVideoFileName;
            // Any finished file at the target is deleted first, so each click downloads it again
            // from scratch.
            if (File.Exists(filename))
                File.Delete(filename);


            // Starts nonzero so the fresh-download branch below runs unless resuming from a .td
            // file returns 0.
            int nRet = 268435456;
            string strTdName = filename + ".td";
            if (File.Exists(strTdName)) //.td是未完成的下载记录文件
            {
                nRet = ThunderHelper2.XLContinueTaskFromTdFile(strTdName, ref lTaskId);
                // A nonzero result means resuming failed. The leftover .td and .td.cfg files are
                // removed so the fresh download starts clean, and nRet stays nonzero.
                if (0 != nRet) //继续下载
                {
                    File.Delete(strTdName);
                    string strConfig = strTdName + ".cfg";
                    if (File.Exists(strConfig))
                        File.Delete(strConfig);
                }
            }


            // Skipped only when resuming succeeded, in which case lTaskId already holds the
            // resumed task.
            if (0 != nRet)
            {
                nRet = ThunderHelper2.XLURLDownloadToFile(filename, strxunlei,
                                                           "http://www.ixdano.example",
                                                           ref lTaskId);
                if (0 != nRet) //失败
                {
                    // Undoes the XLInitDownloadEngine call made above. The prompt panel stays
                    // visible and no event is raised.
                    ThunderHelper2.XLUninitDownloadEngine();  
                    return;
                }
            }

            panelDownload.Visible = false;
            panelDownloading.Visible = true;

            if (null != DownloadVideoBegin)
            {
                DownloadVideoBegin();
            }

            // Polling only starts once a task id exists, which timerDownloading_Tick relies on.
            timerDownloading.Start();

        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Runs for each page loaded into webBrowser1. It turns off the page's scrollbars and
            // fills the element with id "lesson_id" with the lesson text.
            mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)(webBrowser1.Document.DomDocument);
            mshtml.IHTMLBodyElement ohtml = (mshtml.IHTMLBodyElement)doc.body;
            ohtml.scroll = "no";
            mshtml.IHTMLDocument3 doc3 = (mshtml.IHTMLDocument3)doc;
            mshtml.IHTMLElement element = doc3.getElementById("lesson_id");
            if (null != element)
            {
                VideoInfo info = (VideoInfo)m_arrayDownloadObj[0];
                element.innerText = info.strListBoxText;
            }
        }

        private void timerCheckThunder_Tick(object sender, EventArgs e)
        {
            // A new helper is created on each tick, so a tool installed while the page is showing
            // is noticed within about a second.
            ThunderHelper thunder = new ThunderHelper();
            if (thunder.IsHaveThunder())
            {
                timerCheckThunder.Stop();
                Init();
            }
        }

        private void timerDownloading_Tick(object sender, EventArgs e)
        {
            double ldTotalFileSize = 0;
            double ldRecvFileSize = 0;
            int llStatus = -1;
            // When nRet is nonzero the tick changes nothing and the next tick simply tries again.
            int nRet = ThunderHelper2.XLQueryTaskInfo(lTaskId, ref llStatus, ref ldTotalFileSize,
                                                       ref ldRecvFileSize);
            if (0 == nRet)
            {
                // Status 11 is treated as finished and 12 as failed. The timer stops before
                // CloseThunder resets lTaskId to -1, so no later tick queries a dead task.
                if (11 == llStatus)
                {
                    timerDownloading.Stop();
                    CloseThunder();

                    if (null != DownloadVideoComplete)
                    {
                        DownloadVideoComplete();
                    }

                    panelDownload.Visible = true;
                    panelDownloading.Visible = false;
                }
                else if (12 == llStatus)
                {
                    timerDownloading.Stop();
                    CloseThunder();
                    panelDownload.Visible = true;
                    panelDownloading.Visible = false;
                }


                // A zero total, for example before the size is known, is skipped to avoid dividing
                // by zero.
                if (0 != ldTotalFileSize)
                {
                    double fValue = ldRecvFileSize/ldTotalFileSize;
                    fValue *= 100;
                    fValue = Math.Round(fValue, 1);

                    // The percentage is rounded to one decimal for the label and then truncated
                    // for the bar. For example, 33.36 becomes 33.4 in the text and 33 on the bar.
                    progressBar1.Value = (int)fValue;

                    string str = string.Format("下载进度：{0:N1}%",
                                              fValue);
                    labelDownloadProcess.Text = str;
                }
            }
        }

 
    }

}
