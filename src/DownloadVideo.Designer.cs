namespace NewConceptEnglish
{
    partial class DownloadVideo
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelDownload = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonDownloadVideo = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panelDownloadThunder = new System.Windows.Forms.Panel();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.panelDownloading = new System.Windows.Forms.Panel();
            this.labelDownloadProcess = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timerCheckThunder = new System.Windows.Forms.Timer(this.components);
            this.timerDownloading = new System.Windows.Forms.Timer(this.components);
            this.panelDownload.SuspendLayout();
            this.panelDownloadThunder.SuspendLayout();
            this.panelDownloading.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDownload
            // 
            this.panelDownload.Controls.Add(this.label4);
            this.panelDownload.Controls.Add(this.label3);
            this.panelDownload.Controls.Add(this.buttonDownloadVideo);
            this.panelDownload.Controls.Add(this.label2);
            this.panelDownload.Controls.Add(this.label1);
            this.panelDownload.Location = new System.Drawing.Point(12, 12);
            this.panelDownload.Name = "panelDownload";
            this.panelDownload.Size = new System.Drawing.Size(706, 495);
            this.panelDownload.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("SimSun", 12F);
            this.label4.Location = new System.Drawing.Point(3, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(606, 59);
            this.label4.TabIndex = 11;
            this.label4.Text = "课程 XXX 教学视频需要下载后才可以播放，";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(3, 134);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(467, 16);
            this.label3.TabIndex = 10;
            this.label3.Text = "您的电脑里没有安装迅雷软件，您需要安装后，再进行下载！";
            // 
            // buttonDownloadVideo
            // 
            this.buttonDownloadVideo.Location = new System.Drawing.Point(6, 198);
            this.buttonDownloadVideo.Name = "buttonDownloadVideo";
            this.buttonDownloadVideo.Size = new System.Drawing.Size(129, 39);
            this.buttonDownloadVideo.TabIndex = 8;
            this.buttonDownloadVideo.Text = "使用迅雷下载";
            this.buttonDownloadVideo.UseVisualStyleBackColor = true;
            this.buttonDownloadVideo.Click += new System.EventHandler(this.buttonDownloadVideo_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.ForeColor = System.Drawing.Color.DarkRed;
            this.label2.Location = new System.Drawing.Point(3, 134);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(297, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "请不要修改下载视频的文件名和路径！";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("SimSun", 12F);
            this.label1.Location = new System.Drawing.Point(3, 80);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(449, 44);
            this.label1.TabIndex = 6;
            this.label1.Text = "由于下载的视频文件较大，需要使用迅雷进行下载。";
            // 
            // panelDownloadThunder
            // 
            this.panelDownloadThunder.Controls.Add(this.webBrowser1);
            this.panelDownloadThunder.Location = new System.Drawing.Point(724, 495);
            this.panelDownloadThunder.Name = "panelDownloadThunder";
            this.panelDownloadThunder.Size = new System.Drawing.Size(659, 492);
            this.panelDownloadThunder.TabIndex = 8;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(659, 492);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // panelDownloading
            // 
            this.panelDownloading.Controls.Add(this.labelDownloadProcess);
            this.panelDownloading.Controls.Add(this.label5);
            this.panelDownloading.Controls.Add(this.progressBar1);
            this.panelDownloading.Location = new System.Drawing.Point(736, 12);
            this.panelDownloading.Name = "panelDownloading";
            this.panelDownloading.Size = new System.Drawing.Size(703, 477);
            this.panelDownloading.TabIndex = 7;
            this.panelDownloading.Visible = false;
            // 
            // labelDownloadProcess
            // 
            this.labelDownloadProcess.AutoSize = true;
            this.labelDownloadProcess.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelDownloadProcess.Location = new System.Drawing.Point(15, 111);
            this.labelDownloadProcess.Name = "labelDownloadProcess";
            this.labelDownloadProcess.Size = new System.Drawing.Size(104, 16);
            this.labelDownloadProcess.TabIndex = 2;
            this.labelDownloadProcess.Text = "下载进度：0%";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new System.Drawing.Point(12, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(136, 16);
            this.label5.TabIndex = 1;
            this.label5.Text = "正在下载，请稍候";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(15, 66);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(624, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // timerCheckThunder
            // 
            this.timerCheckThunder.Interval = 1000;
            this.timerCheckThunder.Tick += new System.EventHandler(this.timerCheckThunder_Tick);
            // 
            // timerDownloading
            // 
            this.timerDownloading.Interval = 500;
            this.timerDownloading.Tick += new System.EventHandler(this.timerDownloading_Tick);
            // 
            // DownloadVideo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1299, 540);
            this.Controls.Add(this.panelDownload);
            this.Controls.Add(this.panelDownloadThunder);
            this.Controls.Add(this.panelDownloading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadVideo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "下载视频";
            this.panelDownload.ResumeLayout(false);
            this.panelDownload.PerformLayout();
            this.panelDownloadThunder.ResumeLayout(false);
            this.panelDownloading.ResumeLayout(false);
            this.panelDownloading.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelDownload;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonDownloadVideo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelDownloading;
        private System.Windows.Forms.Panel panelDownloadThunder;
        private System.Windows.Forms.Timer timerCheckThunder;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Timer timerDownloading;
        private System.Windows.Forms.Label labelDownloadProcess;
    }
}
