/*
 * Shows a translation page in an embedded browser and offers a popup menu for selected text on
 * right click. While the form is visible a native mouse hook is installed with this form's handle,
 * and right-button-up events come back as message 1025 in WndProc. The handler checks that the
 * point lies on the visible browser, reads the selection through MSHTML and shows the menu there.
 */
using System;

using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using mshtml;
using KeyboardHook;

namespace NewConceptEnglish
{
	/// <summary>
	/// TranslationPage 的摘要说明。
	/// </summary>
	public class TranslationPage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.ComponentModel.IContainer components;

		#region DLL Import
		/// <summary>
		/// The hook is set when the form becomes visible and removed when it is hidden.
		/// </summary>
		[DllImport("ncehook.dll",CallingConvention=CallingConvention.StdCall)]
		public static extern IntPtr SetMouseHookEx(IntPtr hWndCallback);
		[DllImport("ncehook.dll",CallingConvention=CallingConvention.StdCall)]
		public static extern IntPtr UnsetMouseHookEx(IntPtr hWndCallback);
		#endregion
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #region Windows Form Designer generated code
        /// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
        	this.webBrowser1 = new System.Windows.Forms.WebBrowser();

			this.SuspendLayout();
			// 
			// webBrowser1
			// 
			this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(715, 569);
			this.webBrowser1.TabIndex = 0;
			this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
			// 
			// TranslationPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(715, 569);
			this.Controls.Add(this.webBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "TranslationPage";
			this.Text = "TranslationPage";
			this.Load += new System.EventHandler(this.TranslationPage_Load);
			this.VisibleChanged += new System.EventHandler(this.VisibleChanged_Event);
			this.GotFocus += new System.EventHandler(this.TranslationPage_GotFocus);
			this.ResumeLayout(false);

		}
		#endregion

		public TranslationPage()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/////////////////////////////////////////////////////////////////
		/// <summary>
		/// 载入时响应
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TranslationPage_Load(object sender, System.EventArgs e)
		{
            // The browser's own menu is off so a right click shows only the custom popup.
            webBrowser1.IsWebBrowserContextMenuEnabled = false;
		}
        
		public void SetPathName(string _strContext)
		{
			// Loads the given path or address into the browser.
			webBrowser1.Navigate(_strContext);
		}

		private void webBrowser1_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
            // 页面已经载入
		}

		#region 鼠标右键
		const int UWM_DRBUTTONUP = 1025;
		const int WM_RBUTTONUP   = 0x0204;
		

		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);
			if(m.Msg == UWM_DRBUTTONUP)
			{
				// 右键
				// 判断鼠标当前位置的窗口

				KeyboardHook.Win32API.RECT rc = new KeyboardHook.Win32API.RECT();
				// WParam and LParam carry a screen point, compared against the browser's screen
				// rectangle.
				KeyboardHook.Win32API.GetWindowRect(this.webBrowser1.Handle, ref  rc);

				System.Drawing.Point pt = new Point();
				pt.X = (int)m.WParam;
				pt.Y = (int)m.LParam;

				if(KeyboardHook.Win32API.PtInRect(ref rc, pt) && KeyboardHook.Win32API.IsWindowVisible(this.webBrowser1.Handle) )
				{
					KeyboardHook.Win32API.LPPOINT lpPt;
					lpPt.x = pt.X;
					lpPt.y = pt.Y;
					// The popup needs browser-client coordinates.
					KeyboardHook.Win32API.ScreenToClient(this.webBrowser1.Handle, out lpPt);

					System.Drawing.Point ptMouse = new Point();
					ptMouse.X = lpPt.x;
					ptMouse.Y = lpPt.y;

					string strText = GetSelectText();
					// The selection text can be null or empty; both skip the popup.
					if(strText != null && strText.Length > 0)
					{
						Common.PopupMenu popupMenu = new Common.PopupMenu(this);
						popupMenu.PopupMenuOk(ptMouse, strText);
					}
				}
			}
		}

		private string GetSelectText()
		{
			string strText = "";
			IHTMLDocument2 doc = (IHTMLDocument2)this.webBrowser1.Document?.DomDocument;
			// Document and DomDocument are null until a page has loaded.
			if(doc != null)
			{
				// Reads the text of the current selection range.
				IHTMLTxtRange range = (IHTMLTxtRange)doc.selection.createRange();

				strText = range.text;
			}
			return strText;
		}
		#endregion

		private void VisibleChanged_Event(object sender, EventArgs e)
		{
			if(Visible)
			{
				SetMouseHookEx(this.Handle);
			}
			else
			{
				UnsetMouseHookEx(this.Handle);
			}
		}

		private void TranslationPage_GotFocus(object sender, EventArgs e)
		{
			// Forwards focus to the browser so keyboard input goes to the page.
			webBrowser1.Focus();
		}
	}
}
