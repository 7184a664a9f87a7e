/*
 * Plays a lesson's MP3 beside its LRC lyric text and highlights the line being spoken. SetFile
 * loads the text into the rich edit control and opens the audio; Play, Pause and Stop drive the
 * player and start or stop two timers, one refreshing the clock and track bar every 200 ms and one
 * moving the highlight every 60 ms. The track bar maps one step to 200 ms for seeking, and the
 * player's end notifications arrive through DefWndProc to repeat or pause. A right click on
 * selected text opens a popup menu.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;

using Veldeno.SimpleRec;

namespace NewConceptEnglish
{
	/// <summary>
	/// OriginalContext 。
    /// 原文窗口
	/// </summary>
	public class OriginalContext : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shows the elapsed time; labelTime2 shows the total length.
		/// </summary>
		private System.Windows.Forms.Label labelTime1;
		private System.Windows.Forms.Label labelTime2;
		/// <summary>
		/// One step is 200 ms of audio, so the range is five steps per second of length.
		/// </summary>
		private System.Windows.Forms.TrackBar trackBar1;
		/// <summary>
		/// timer1 refreshes the clock and bar, timer2 moves the highlighted line; both run only
		/// between Play and Pause or Stop.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button buttonPlayAndPause;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.CheckBox checkBoxRepeat;

		private System.Windows.Forms.Timer timer2;
        
		#region DLL Import
		[DllImport("user32.dll")] 
		static extern int SetScrollPos(IntPtr hwnd, int nBar, int nPos, bool bRedraw); 
		[DllImport("user32.dll")]
		static extern int GetScrollPos(IntPtr hwnd, int nBar); 
		[DllImport("user32.dll")] 
		static extern bool PostMessage(IntPtr hWnd, int nBar, int wParam, int lParam); 
		/// <summary>
		/// Together these build the WM_VSCROLL that AutoScrollx posts to scroll the rich edit to a
		/// thumb position.
		/// </summary>
		const int SB_VERT = 1;
		const int WM_VSCROLL = 0x00000115; 
		const int SB_THUMBPOSITION = 4;

		[DllImport("user32", CharSet=System.Runtime.InteropServices.CharSet.Auto)]      	
		static extern bool GetScrollRange(IntPtr hWnd, int nBar, out int lpMinPos, out int lpMaxPos);
		#endregion
        
		#region Lrc
		// 歌词结构体
		ArrayList			LrcList				= new ArrayList();
		#endregion
		// 音乐播放
		private Veldeno.SimpleRec.SndPlay          Music 				= Veldeno.SimpleRec.SndPlay.Instance;
		/// <summary>
		/// strLrc and strMp3 hold the full paths built by SetFile, set even when a file turns out
		/// to be missing.
		/// </summary>
		private string			strLrc;
		private string			strMp3;
		/// <summary>
		/// Records whether audio was playing when the track bar was pressed, so MouseUp resumes
		/// only in that case.
		/// </summary>
		private bool			beforeScrollIsPlay;
		// 界面元素
		private CustomRichEdit richTextBox1;
		/// <summary>
		/// Index in LrcList of the highlighted line; SetTaskbarPos changes the selection only when
		/// the new index differs.
		/// </summary>
		private int				nCurrentIndex;
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelTime1 = new System.Windows.Forms.Label();
			this.labelTime2 = new System.Windows.Forms.Label();
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.buttonPlayAndPause = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.checkBoxRepeat = new System.Windows.Forms.CheckBox();
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// labelTime1
			// 
			this.labelTime1.AutoSize = true;
			this.labelTime1.Location = new System.Drawing.Point(13, 491);
			this.labelTime1.Name = "labelTime1";
			this.labelTime1.Size = new System.Drawing.Size(35, 12);
			this.labelTime1.TabIndex = 1;
			this.labelTime1.Text = "00:00";
			// 
			// labelTime2
			// 
			this.labelTime2.AutoSize = true;
			this.labelTime2.Location = new System.Drawing.Point(442, 493);
			this.labelTime2.Name = "labelTime2";
			this.labelTime2.Size = new System.Drawing.Size(35, 12);
			this.labelTime2.TabIndex = 2;
			this.labelTime2.Text = "00:00";
			// 
			// trackBar1
			// 
			this.trackBar1.AutoSize = false;
			this.trackBar1.Location = new System.Drawing.Point(54, 491);
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(382, 20);
			this.trackBar1.TabIndex = 3;
			this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
			this.trackBar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseDown);
			this.trackBar1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar1_MouseUp);
			// 
			// timer1
			// 
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// buttonPlayAndPause
			// 
			this.buttonPlayAndPause.Location = new System.Drawing.Point(495, 488);
			this.buttonPlayAndPause.Name = "buttonPlayAndPause";
			this.buttonPlayAndPause.Size = new System.Drawing.Size(57, 23);
			this.buttonPlayAndPause.TabIndex = 4;
			this.buttonPlayAndPause.Text = "播放";
			this.buttonPlayAndPause.UseVisualStyleBackColor = true;
			this.buttonPlayAndPause.Click += new System.EventHandler(this.buttonPlayAndPause_Click);
			// 
			// buttonStop
			// 
			this.buttonStop.Location = new System.Drawing.Point(558, 488);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(57, 23);
			this.buttonStop.TabIndex = 5;
			this.buttonStop.Text = "停止";
			this.buttonStop.UseVisualStyleBackColor = true;
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// checkBoxRepeat
			// 
			this.checkBoxRepeat.AutoSize = true;
			this.checkBoxRepeat.Location = new System.Drawing.Point(625, 492);
			this.checkBoxRepeat.Name = "checkBoxRepeat";
			this.checkBoxRepeat.Size = new System.Drawing.Size(48, 16);
			this.checkBoxRepeat.TabIndex = 7;
			this.checkBoxRepeat.Text = "重复";
			this.checkBoxRepeat.UseVisualStyleBackColor = true;
			// 
			// timer2
			// 
			this.timer2.Interval = 60;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// OriginalContext
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(692, 518);
			this.Controls.Add(this.checkBoxRepeat);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(this.buttonPlayAndPause);
			this.Controls.Add(this.trackBar1);
			this.Controls.Add(this.labelTime2);
			this.Controls.Add(this.labelTime1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "OriginalContext";
			this.Text = "OriginalContext";
			this.Load += new System.EventHandler(this.OriginalContext_Load);
			this.VisibleChanged += new System.EventHandler(this.VisibleChanged_Event);
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
        
		public OriginalContext()
		{
			InitializeComponent();
			// Repeat is on by default, so a successful end-of-track notification restarts
			// playback.
			checkBoxRepeat.Checked = true;

			// richTextBox1
			this.richTextBox1 = new NewConceptEnglish.CustomRichEdit();
			this.richTextBox1.Location = new System.Drawing.Point(-2, -2);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(690, 486);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			this.richTextBox1.Font = new System.Drawing.Font("SimSun", 15.75F, 
				System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));

			// Right clicks on the text open the popup menu for the selected words.
			this.richTextBox1.MouseDown  += new MouseEventHandler(OriginalContext_MouseDown);

			this.Controls.Add(this.richTextBox1);
		}

		/// <summary>
		/// Loads a lesson: strFile is a file name under res\mp3 of the current directory, and the
		/// lyric file must share its base name with .lrc, e.g. lesson1.mp3 pairs with lesson1.lrc.
		/// If either file is missing it returns before touching the current lesson.
		/// </summary>
		public void SetFile( string strFile )
		{
			string curDir  = Directory.GetCurrentDirectory();
			string mp3Path = curDir + @"\res\mp3\";

			string strPath = mp3Path + strFile;
			string strFileName = Path.GetFileNameWithoutExtension(strPath);
			string strLrcPath  = mp3Path + strFileName + ".lrc";

			strLrc   = strLrcPath;
			strMp3   = strPath;

			if(!File.Exists(strLrc))
			{
				// 歌词文件不存在
				return;
			}
			if(!File.Exists(strMp3))
			{
				// MP3文件不存在
				return;
			}

			// Clear first, because OpenFile only appends, and drop the previous lesson's line so
			// that SetTaskbarPos selects one of this lesson. Stop before Close so the timers are
			// halted before the player is released.
			richTextBox1.Clear();
			richTextBox1.SetSelectLine(null);
			Stop();
			Music.Close();

			OpenFile( strLrc );
			// The form handle is passed so the player's notifications reach DefWndProc.
			Music.Initialize(strMp3, this.Handle);
			
			// Length is in seconds while Position is in milliseconds; a length of 125 gives 02:05.
			int nLength = Music.Length;
			int h = nLength / 3600;
			int m = (nLength - h * 3600) / 60;
			int s = (nLength - (h * 3600 + m * 60));
			labelTime2.Text = String.Format("{0:D2}:{1:D2}",m, s);

			// With 5 steps per second a 90 s track gives 0..450, matching Seek(Value * 200).
			trackBar1.SetRange(0, nLength * 5);
			SetTaskbarPos();
			UpdateUI();
		}

		/// <summary>
		/// Reads the LRC file as UTF-8 line by line, rebuilding LrcList and appending text to the
		/// rich edit. A read error closes the reader and stream and is swallowed, keeping the lines
		/// read so far.
		/// </summary>
		private void OpenFile(string _strFile)
		{
			if(!File.Exists(_strFile))
			{
				// 文件不存在
				System.Windows.Forms.MessageBox.Show("File not fount");
				return;
			}

			// 打开文件
			Stream    streamRead      = null;
			StreamReader      sr      = null;

			string strTmp = "";
			// Running character offset into the rich edit, carried across lines by regLrc.
			int nCharIndex = 0;
			try
			{
				streamRead = File.Open(_strFile, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(streamRead, 
					System.Text.Encoding.GetEncoding("utf-8"));
        
				// 清除歌词链表
				LrcList.Clear();

                while(!sr.EndOfStream) 
				{
					// ReadLine drops the line break, and the pattern in regLrc needs a trailing
					// \r\n to match the text group.
					strTmp = sr.ReadLine() + "\r\n";

					regLrc(ref nCharIndex, strTmp);
				}

				// 关闭文件
				sr.Close();
				streamRead.Close();
			}
			catch(Exception)
			{
				if(sr != null)
				{
					sr.Close();
				}
				if(streamRead != null)
				{
					streamRead.Close();
				}
			}

		}

		/// <summary>
		/// Splits one line into its time tag and text, appends a space plus the text to the rich
		/// edit and records where it lands. Lines that do not start with a bracketed digit produce
		/// no match and add nothing; the return value is always empty.
		/// </summary>
		private string regLrc(ref int nCharIndex, string strInput)
		{
			// The greedy .* makes t span up to the last ']' before the text, so
			// "[00:01.00][00:05.00]Hi" gives one entry with both tags in sTime.
			string  pattern = @"(?<t>\[\d.*\]+)(?<w>[^\[]+\r\n)";
			Regex   rgx = new Regex(pattern);
	        
			Lrc lrc;
			string strtmp;
			foreach (Match m in rgx.Matches(strInput))
			{
				lrc = new Lrc();
				lrc.sTime = m.Groups["t"].ToString();
				lrc.sText = m.Groups["w"].ToString();

				strtmp = string.Format(" {0:s}", lrc.sText);

				lrc.nCharFirstPosition = nCharIndex;

				this.richTextBox1.AppendText(strtmp);

				// The rich edit stores \r\n as one character, so the offset advances by Length -
				// 1; " Hi\r\n" (5 chars) moves it by 4.
				nCharIndex += (strtmp.Length-1);
				lrc.nCharEndPosition = nCharIndex;

				LrcList.Add(lrc); 	
			}
			return "";
		}
		#region 响应
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		private void buttonPlayAndPause_Click(object sender, System.EventArgs e)
		{
			// 播放和暂停按钮
			if(Music.Status == SndStatus.Working)
			{
				Pause();
			}
			else
			{
				Play();
			}
		}
		private void buttonStop_Click(object sender, System.EventArgs e)
		{
			// 停止按钮
			Stop();
		}

		private void trackBar1_Scroll(object sender, System.EventArgs e)
		{
			// Value is in 200 ms steps; step 225 seeks to 45000 ms.
			Music.Seek(trackBar1.Value * 200);
            UpdateUI();
			SetTaskbarPos();
		}

		/// <summary>
		/// Pausing while dragging stops the timers from moving the bar under the mouse.
		/// </summary>
		private void trackBar1_MouseDown(object sender, System.EventArgs e)
		{
			if(Music.Status == SndStatus.Working)
			{
				beforeScrollIsPlay = true;
				Pause();
			}
			else
			{
				beforeScrollIsPlay = false;
			}
		}

		private void trackBar1_MouseUp(object sender, System.EventArgs e)
		{
			if(beforeScrollIsPlay)
			{
				Play();
			}
		}
		#endregion
        
		private void UpdateUI()
		{
			int nPos = Music.Position / 1000;

			int h = nPos / 3600;
			int m = (nPos - h * 3600) / 60;
			int s = (nPos - (h * 3600 + m * 60));
			// Shows minutes and seconds only.
			labelTime1.Text = String.Format("{0:D2}:{1:D2}",m, s);

			// 时钟和进度条
			try
			{
                // Setting Value outside the bar's range throws, so such updates are dropped.
                trackBar1.Value = Music.Position / 200;
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// With Repeat on, a notification whose WParam is 1 restarts playback and others are
		/// ignored; with Repeat off, any notification pauses and resets the button text.
		/// </summary>
		protected override void DefWndProc(ref Message m)
		{
			base.DefWndProc (ref m);
			if( m.Msg == Veldeno.SimpleRec.SndPlay.MM_MCINOTIFY )
			{
				if(checkBoxRepeat.Checked)
				{
					if( m.WParam == (IntPtr)1 )
					{
						// 重放
						RePlay();
					}
				}
				else
				{
					Pause();
				}
			}
		}

		private void timer2_Tick(object sender, System.EventArgs e)
		{
			SetTaskbarPos();
		}

		private void OriginalContext_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Finds the lyric line whose start is at or before the position and whose next line starts
		/// later; the last line covers everything from its start. With starts 0, 5000 and 9000 ms,
		/// position 6000 selects index 1. A position before the first start, or no match, falls
		/// back to index 0.
		/// </summary>
		private void SetTaskbarPos()
		{
			// 判断位置
			int nIndex = 0;
			int nPosTime = Music.Position;
			object obj;
			int nBegin = 0;
			int nEnd = 0;
			for(int i = 0; i < LrcList.Count; i++)
			{
				obj = LrcList[i];
				if(obj != null)
				{
					nBegin = 0;
					nEnd = 0;
                    // 开始时间
					nBegin = GetLrcObjTime(obj);

					if(i + 1< LrcList.Count)
					{
						nEnd = GetLrcObjTime(LrcList[i+1]);
					}
					if(nPosTime < nBegin)
					{
						nIndex = -1;
						break;
					}
					
					if(nEnd == 0 && nPosTime >= nBegin)
					{
						nIndex = i;
						break;
					}
					else if(nPosTime >= nBegin && nPosTime < nEnd)
					{
						nIndex = i;
						break;
					}
				}
			}

			System.Diagnostics.Trace.WriteLine(string.Format("nIndex = {0:D}  nCurrentIndex = {1:D}", nIndex, nCurrentIndex));
			if(nCurrentIndex < 0)
			{
				nCurrentIndex = 0;
			}
			if(nIndex < 0)
			{
				nIndex = 0;
			}
            
			// After SetFile clears the selection, this selects the first line even when the index
			// has not changed.
			if(richTextBox1.GetSelectLine() == null)
			{
				richTextBox1.SetSelectLine((Lrc)LrcList[0]);
			}
            
			// Selecting and scrolling only on a change keeps the 60 ms timer from re-scrolling
			// every tick.
			if(nCurrentIndex != nIndex)
			{
				richTextBox1.SetSelectLine((Lrc)LrcList[nIndex]);
				AutoScrollx();
			}
            
			nCurrentIndex = nIndex;
			return;
		}

		// 计算LRC的时间
		private int GetLrcObjTime(object obj)
		{
			// Converts "[mm:ss.xx]" to milliseconds by fixed offsets; "[01:02.34]" gives 60000 +
			// 2000 + 340 = 62340. Any tags after the first are ignored.
			Lrc lrcObj = (Lrc)obj;
			string strTime = lrcObj.sTime;
			int nRetTime = 0;
			string strM = strTime.Substring(1, 2);
			string strS = strTime.Substring(4, 2);
			// A tag without centiseconds, such as [01:02], counts as .00.
			string strCS = strTime.Length > 8 ? strTime.Substring(7, 2) : "";

			int nTmp = 0;

			// A failed parse leaves 0, so a missing part adds nothing.
			int.TryParse(strCS, out nTmp);
			nRetTime += nTmp * 10;

			nTmp = 0;
			int.TryParse(strS, out nTmp);
			nRetTime += nTmp * 1000;

			nTmp = 0;
			int.TryParse(strM, out nTmp);
			nRetTime += nTmp * 1000 * 60;

			return nRetTime;
		}

		private void AutoScrollx()
		{
			// When GetCurrent plus one line height passes the control's height, scrolls by that
			// amount less one line; when it is negative, scrolls to the top.
			int nScroll = GetScrollPos(richTextBox1.Handle, SB_VERT);
			int nLineHeight = richTextBox1.GetCurrentLineHeight();
            
			int nCurrentHeight = richTextBox1.GetCurrent() + nLineHeight;
            
			if(nCurrentHeight > richTextBox1.Height)
			{
				int nValue = nCurrentHeight - nLineHeight + nScroll;
				SetScrollPos(richTextBox1.Handle, SB_VERT, nValue, true); 
				// SetScrollPos only moves the bar; the posted WM_VSCROLL makes the control scroll,
				// with the position in the high word (65536 * nValue).
				PostMessage(richTextBox1.Handle, WM_VSCROLL, SB_THUMBPOSITION + 65536 * nValue, 0); 
			}
			if(nCurrentHeight < 0)
			{
				int nValue = 0;
				SetScrollPos(richTextBox1.Handle, SB_VERT, nValue, true); 
				PostMessage(richTextBox1.Handle, WM_VSCROLL, SB_THUMBPOSITION + 65536 * nValue, 0); 
			}
		}

		private void Play()
		{
			Music.Start();

			timer1.Start();
			timer2.Start();
			buttonPlayAndPause.Text = "暂停";
			buttonStop.Enabled = true;
		}

		private void RePlay()
		{
			// Restarts after the end notification; the button text is left as it was.
			Music.ReStart();

			timer1.Start();
			timer2.Start();
			buttonStop.Enabled = true;
		}

		private void Pause()
		{
			if(Music.Status == SndStatus.Working)
			{
				Music.Pause();
			}

			// Both timers stop even when nothing was playing, freezing the clock and highlight.
			timer1.Stop();
			timer2.Stop();
		    buttonPlayAndPause.Text = "播放";
		}

		private void Stop()
		{
			if(Music.Status == SndStatus.Working)
			{
				Music.Stop();
			}

			timer1.Stop();
			timer2.Stop();
			buttonPlayAndPause.Text = "播放";
			// Unlike Pause, Stop also disables the Stop button until the next Play.
			buttonStop.Enabled = false;
		}
		
		private void VisibleChanged_Event(object sender, EventArgs e)
		{
			if(!Visible)
			{
				// Hiding the form pauses playback.
				Pause();
			}
		}

		private void OriginalContext_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				string strText = richTextBox1.SelectedText;
				if(strText.Length > 0)
				{
					System.Drawing.Point ptMouseAtScr = System.Windows.Forms.Control.MousePosition;
					// The popup is placed in this form's client coordinates.
					System.Drawing.Point ptMouse = this.PointToClient(ptMouseAtScr);

					Common.PopupMenu popupMenu = new Common.PopupMenu(this);
					popupMenu.PopupMenuOk(ptMouse, strText);
				}
			}
		}
	}
}
