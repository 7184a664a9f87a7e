/*
 * Draws a highlight band behind one selected line of a rich-text box after the control paints
 * itself. SetSelectLine stores the line object and invalidates the control. On the resulting
 * WM_PAINT, the base control draws its text first. WndProc then asks GetCurrent and
 * GetCurrentLineHeight for the band's top and height, both derived from the stored object's
 * character positions. It fills an off-screen bitmap with the band colours, copies the window's
 * non-white pixels onto it and paints the result back over the window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NewConceptEnglish
{
    /// <summary>
    /// MRB 专用的 RichTextBox 文本显示类。
    /// </summary>
    public class CustomRichEdit : RichTextBox
    {
	    //消息定义
        private const int WM_PAINT = 0xF;
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_LBUTTONUP = 0x202;
        private const int SRCCOPY = 0x00CC0020;
        private const int WM_ERASEBKGND = 0x14;

        //成员定义
        private object lrcSelectLineObj = null;


        /// <summary>
        /// 取得设备上下文
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetDC(IntPtr hwnd);

        /// <summary>
        /// 取得设备上下文
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="hdc"></param>
        /// <returns></returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        /// <summary>
        /// 把图片进行拉伸，扩大或缩小之后，绘制在指定区域中。
        /// </summary>
        /// <param name="hdcDest">目标设备环境句柄。</param>
        /// <param name="nXOriginDest">指定目标矩形区域左上角的逻辑 X 坐标。</param>
        /// <param name="nYOriginDest">指定目标矩形区域左上角的逻辑 Y 坐标。</param>
        /// <param name="nWidthDest">使用逻辑单位指定目标矩形区域的宽度。</param>
        /// <param name="hHeightDest">使用逻辑单位指定目标矩形区域的高度。</param>
        /// <param name="hdcSrc">源设备环境句柄。</param>
        /// <param name="nXOriginSrc">指定源矩形区域左上角的逻辑 X 坐标。</param>
        /// <param name="nYOriginSrc">指定源矩形区域左上角的逻辑 Y 坐标。</param>
        /// <param name="nWidthSrc">使用逻辑单位指定源矩形的宽度，必须为正值。</param>
        /// <param name="nHeightSrc">使用逻辑单位指定源矩形的高度，必须为正值。</param>
        /// <param name="crTransparent">指定源矩形中的透明Color。</param>
        /// <returns>TRUE 为成功，FALSE 为失败。</returns>
        [DllImport("Msimg32.dll", CharSet = CharSet.Auto)]
        private static extern bool TransparentBlt(IntPtr hdcDest, int nXOriginDest, int nYOriginDest,
            int nWidthDest, int hHeightDest, IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc,
            int nHeightSrc, UInt32 crTransparent);
        	
        /**
        * 消息响应
        */
        protected override void WndProc(ref Message m)
        {
            // The base paint must run first, because the band is composed from the text the
            // RichTextBox has just rendered; anything drawn before this call would be painted
            // over.
            base.WndProc(ref m);

            if (m.Msg == WM_PAINT)
            {
                // A window DC from GetDC is used instead of paint-event graphics, so it must be
                // released with ReleaseDC after the block, whether or not anything was drawn.
                IntPtr winDC = GetDC(m.HWnd);

                // The band is inset one pixel from the left, right and top of the client area.
                // Example: first character at Y 40 and end character at Y 58 give a rectangle at
                // (1, 41), width ClientSize.Width - 2, height 18.
                Rectangle rect = new Rectangle(1, 1 + GetCurrent(), ClientSize.Width - 2, GetCurrentLineHeight());
                // A zero width or height skips drawing, since a Bitmap cannot be created with a
                // zero dimension. This happens when no line is stored or when both positions lie
                // on the same row.
                if (!(rect.Width == 0 || rect.Height == 0))
                {
                    //将绘图的内容放到图片中，防止绘制闪烁
                    Bitmap bitmap = new Bitmap(rect.Width, rect.Height);
                    Graphics bmpG = Graphics.FromImage(bitmap);

                    Color bkColor = Color.FromArgb(220, 246, 255);
                    Color borderColor = Color.FromArgb(178, 214, 240);

                    Brush brush = new SolidBrush(bkColor);
                    bmpG.FillRectangle(brush, new Rectangle(0, 0, rect.Width, rect.Height));

                    Pen pen = new Pen(borderColor, 1);
                    // The border rectangle is one pixel smaller than the bitmap because
                    // DrawRectangle places its right and bottom edges at x + width and y + height.
                    bmpG.DrawRectangle(pen, new Rectangle(0, 0, rect.Width - 1, rect.Height - 1));       

                    // 在TransparentBlt之前，一定要把bitmap绘制完成，否则将绘制出来的bitmap图形可能不完整
                    IntPtr bmpDC = bmpG.GetHdc();
                    // Copies the window pixels under the band into the bitmap, skipping pure white
                    // (0xFFFFFF). The text keeps its colours, while the white background shows the
                    // band fill and border instead.
                    TransparentBlt(bmpDC, 0, 0, rect.Width, rect.Height, winDC, rect.Left, rect.Top, 
                        rect.Width, rect.Height, 0xFFFFFF);
                    // Ends GDI access to the bitmap's DC before the bitmap is drawn onto the
                    // window and disposed.
                    bmpG.ReleaseHdc();

                    //用图片替换窗口的图形
                    Graphics graph = Graphics.FromHdc(winDC);
                    // Draws the composed band back at the same position, so the text appears over
                    // the highlight in a single draw.
                    graph.DrawImage(bitmap, rect.Left, rect.Top);

                    graph.Dispose();
                    pen.Dispose();
                    brush.Dispose();
                    bmpG.Dispose();
                    bitmap.Dispose();
                }

                //释放
                ReleaseDC(m.HWnd, winDC);
            }
        }

        /// <summary>
        /// Returns the vertical distance between the stored line's first and end character
        /// positions, clamped to 0 when negative. Any exception, including a failed cast or
        /// position lookup, also yields 0.
        /// </summary>
        public int GetCurrentLineHeight()
        {
            int nRet = 0;
            try
            {
                if (lrcSelectLineObj != null)
                {
                    Lrc lrc = (Lrc)lrcSelectLineObj;

                    // 当前选择的一行文本的起始行与结束行
                    Point pt = GetPositionFromCharIndex(lrc.nCharFirstPosition);
                    Point pt2 = GetPositionFromCharIndex(lrc.nCharEndPosition);
                    nRet = pt2.Y - pt.Y;
                    if (nRet < 0)
                    {
                        nRet = 0;
                    }
                }
            }
            catch (Exception)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Returns the Y of the stored line's first character in client coordinates, or 0 when
        /// nothing is stored. Unlike GetCurrentLineHeight, it does not catch exceptions.
        /// </summary>
        public int GetCurrent()
        {
            if (lrcSelectLineObj != null)
            {
                Lrc lrc = (Lrc)lrcSelectLineObj;

                Point pt = GetPositionFromCharIndex(lrc.nCharFirstPosition);
                return pt.Y;
            }

            return 0;
        }

        /**
        * 设置被选中的一行
        */
        public void SetSelectLine(Lrc obj)
        {
            // Invalidate(false) repaints this control but not its children, and the next WM_PAINT
            // redraws the band at the new line. Passing null clears the highlight, because both
            // position helpers then return 0 and drawing is skipped.
            lrcSelectLineObj = obj;
            Invalidate(false);
        }

        /**
        * 获得选中的一行
        */
        public object GetSelectLine()
        {
            // Returns the stored value typed as object, so callers must cast it back to Lrc.
            return lrcSelectLineObj;
        }
    }
}
