using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Text;

namespace KeyboardHook
{
	/// <summary>
	/// Win32API 的摘要说明。
    /// 封装的 WIN32 DLL 中的API函数
	/// </summary>
	class Win32API
    {
        /// <summary>
        /// 定位窗体的Win32API
        /// </summary>
        /// <param name="hWnd">要定位的窗体句柄</param>
        /// <param name="hWndInsertAfter">在窗体列表位置中，现在定位的窗体句柄</param>
        /// <param name="X">定位的X坐标</param>
        /// <param name="Y">定位的Y坐标</param>
        /// <param name="cx">定位的窗体宽度</param>
        /// <param name="cy">定位窗体高度</param>
        /// <param name="uFlags">定位方法，HWND_TOPMOST窗体置顶，HWND_NOTOPMST取消置顶</param>
        /// <returns></returns>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);
        
        /// <summary>
        /// 注册消息钩子函数
        /// </summary>
        /// <param name="idHook">注册的钩子类型，WH_CALLWNDPROC</param>
        /// <param name="lpfn">回调函数</param>
        /// <param name="pInstance">回调函数所在的类所属Dll句柄</param>
        /// <param name="threadId">注册消息的线程id，0或者<=0表示全局钩子
        ///     当hInstance不等于null时，threadId应该初始化为0-可以让Hook可以检测到全局消息
        ///     当hInstance为null，threadId可以用GetCurrentThreadId方法初始化为当前线程ID；可以让Hook只检测到当前线程消息
        /// </param>
        /// <returns></returns>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr SetWindowsHookEx(WH_Codes idHook,HookProc lpfn,IntPtr pInstance,int threadId);
        
		/// <summary>
		/// 删除消息钩子函数
		/// </summary>
		/// <param name="pHookHandle">钩子句柄</param>
		/// <returns>删除成功返回真，否则为假</returns>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(IntPtr pHookHandle);
        
        /// <summary>
        /// 调用下一个钩子
        /// </summary>
        /// <param name="pHookHandle">钩子句柄</param>
        /// <param name="nCode">执行当前代码时传入的uCode值</param>
        /// <param name="wParam">执行当前代码时传入的wParam值</param>
        /// <param name="lParam">执行当前代码时传入的lParam值</param>
        /// <returns>返回系统下一个钩子处理句柄</returns>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(IntPtr pHookHandle, int nCode,int wParam,IntPtr lParam);
        
        /// <summary>
        /// 根据虚拟键值和扫描码以及键盘状态，判断当前键是否可以ASCII编码表示
        /// </summary>
        /// <param name="uVIrtKey">虚拟键值</param>
        /// <param name="uScanCode">扫描码</param>
        /// <param name="lpbKeyState">获取系统当前键盘状态</param>
        /// <param name="lpwTransKey">翻译后的的ASCII码值</param>
        /// <param name="fuState">指定菜单是否处于激活状态，不处于为0，否则为1</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int ToAscii(uint uVirtKey, uint uScanCode, byte[] lpbKeyState, byte[] lpwTransKey, uint fuState);

        /// <summary>
        /// 获取当前键盘状态
        /// </summary>
        /// <param name="pbKeyState">缓冲区地址</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int GetKeyboardState(byte[] pbKeyState);

        /// <summary>
        /// 判断Shift的状态
        /// </summary>
        /// <param name="vKey">虚拟键码</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "GetKeyState")]
        public static extern short GetKeyStates(int vKey);

        /// <summary>
        /// 获取当前鼠标位置
        /// </summary>
        /// <param name="lpPoint">鼠标位置信息</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int GetCursorPos(ref POINT lpPoint);

        /// <summary>
        /// 获取当前线程信息
        /// </summary>
        /// <returns>返回当前线程ID</returns>
        [DllImport("kernel32")]
        public static extern int GetCurrentThreadId();

        /// <summary>
        /// 获取最后一个错误信息
        /// </summary>
        /// <returns>返回最后一个错误信息</returns>
        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();

        /// <summary>
        /// 加载Dll文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string path);

        /// <summary>
        /// 释放Win32API Dll
        /// </summary>
        /// <param name="lib"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr lib);

        /// <summary>
        /// 路取鼠标当前位置指针
        /// </summary>
        /// <param name="Point">鼠标坐标</param>
        /// <returns></returns>
        [DllImport("user32.dll ")]
        public static extern IntPtr WindowFromPoint(POINT Point);
        /// <summary>
        /// 获取指定窗体的父窗口句柄
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [DllImport("user32.dll",EntryPoint="GetParent",SetLastError=true)]
        public static extern IntPtr GetParent(IntPtr hWnd);
       
        /// <summary>
        /// 获取窗体类名
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="s">类名信息</param>
        /// <param name="nMaxCount">字节长度</param>
        [DllImport("User32.Dll ")]
        public static extern void GetClassName(IntPtr hwnd, StringBuilder s, int nMaxCount);
       
        /// <summary>
        /// 获取指定窗口大小
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="rc">窗口大小信息</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int GetWindowRect(IntPtr hwnd, ref RECT rc);

        /// <summary>
        /// 指定点是否在区域内
        /// </summary>
        /// <param name="r">区域</param>
        /// <param name="p">点的坐标</param>
        /// <returns>在区域内：真；否则为假</returns>
        [DllImport("user32.dll")]
        public static extern bool PtInRect(ref RECT r, Point p);
    
        /// <summary>
        /// 将某个点从屏幕坐标映射为客户区坐标
        /// </summary>
        /// <param name="hWnd">客户区窗口句柄</param>
        /// <param name="lpPoint">指定点的客户区坐标</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool ScreenToClient(IntPtr hWnd, out LPPOINT lpPoint);

        /// <summary>
        /// Checks the visibility flag of the given window handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]  
        public static extern bool IsWindowVisible(IntPtr hWnd);  

        /// <summary>
        /// Milliseconds since system start. It is a 32-bit count, so it wraps after about 49.7
        /// days.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();  //取得系统运行时间
    

        /// <summary>
        /// 矩形信息
        /// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			/// <summary>
			/// Field order matches the Win32 RECT layout (left, top, right, bottom), which
			/// Sequential layout preserves when marshalled.
			/// </summary>
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
        
        /// <summary>
        /// 坐标信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LPPOINT
        {
           /// <summary>
           /// Filled by ScreenToClient through an out parameter. x and y are relative to the client
           /// area of the given window.
           /// </summary>
           public int x;
           public int y;            
        }
	}
}
