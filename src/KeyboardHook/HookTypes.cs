/*
 * Declares Win32 hook type codes, the hook callback signature and a point struct laid out
 * sequentially, so that it marshals as two consecutive ints, X then Y.
 */
using System;
using System.Runtime.InteropServices;

namespace KeyboardHook
{
    /// <summary>
    /// 钩子类型
    /// </summary>
    public enum WH_Codes : int
    {
        WH_KEYBOARD = 2,
        WH_CALLWNDPROC = 4,
        WH_MOUSE = 7,
        WH_KEYBOARD_LL = 13,
        WH_MOUSE_LL = 14
    }

    /// <summary>
    /// 钩子回调函数
    /// </summary>
    public delegate int HookProc(int nCode, int wParam, IntPtr lParam);

    /// <summary>
    /// 鼠标坐标
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }
}
