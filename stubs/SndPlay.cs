// Stand-in for Veldeno.SimpleRec's SndPlay, the sound library that plays a lesson's MP3 on the
// sound device. There is no device here, so no sound is made: the length is read from the MP3
// with NLayer, the position is a clock that runs only while playing, and at the end of the file
// the player stops and hands MM_MCINOTIFY (WParam 1) to the window given to Initialize.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NLayer;

namespace Veldeno.SimpleRec
{
    public enum SndStatus
    {
        Stopped,
        Working,
        Paused
    }

    public class SndPlay
    {
        public const int MM_MCINOTIFY = 0x3B9;
        public static readonly SndPlay Instance = new SndPlay();

        private IntPtr m_hWnd = IntPtr.Zero;
        private int m_nDuration;
        private int m_nStartPosition;
        private readonly Stopwatch m_clock = new Stopwatch();
        private readonly System.Threading.Timer m_endTimer;
        private SndStatus m_status = SndStatus.Stopped;

        private SndPlay()
        {
            m_endTimer = new System.Threading.Timer(OnEndTimer);
        }

        public SndStatus Status
        {
            get { return m_status; }
        }

        /// <summary>
        /// Duration in whole seconds.
        /// </summary>
        public int Length
        {
            get { return m_nDuration / 1000; }
        }

        /// <summary>
        /// Position in milliseconds.
        /// </summary>
        public int Position
        {
            get { return Math.Min(m_nDuration, m_nStartPosition + (int)m_clock.ElapsedMilliseconds); }
        }

        public void Initialize(string strFile, IntPtr hWnd)
        {
            Close();
            using (MpegFile mp3 = new MpegFile(strFile))
            {
                m_nDuration = (int)mp3.Duration.TotalMilliseconds;
            }
            m_hWnd = hWnd;
        }

        public void Start()
        {
            if (m_status == SndStatus.Working)
            {
                return;
            }
            m_status = SndStatus.Working;
            m_clock.Start();
            m_endTimer.Change(Math.Max(0, m_nDuration - Position), Timeout.Infinite);
        }

        public void ReStart()
        {
            Stop();
            Start();
        }

        public void Pause()
        {
            Hold(SndStatus.Paused, Position);
        }

        public void Stop()
        {
            Hold(SndStatus.Stopped, 0);
        }

        public void Seek(int nPosition)
        {
            bool bWorking = m_status == SndStatus.Working;
            Hold(bWorking ? SndStatus.Paused : m_status, Math.Max(0, Math.Min(m_nDuration, nPosition)));
            if (bWorking)
            {
                Start();
            }
        }

        public void Close()
        {
            Stop();
            m_nDuration = 0;
            m_hWnd = IntPtr.Zero;
        }

        private void Hold(SndStatus status, int nPosition)
        {
            m_endTimer.Change(Timeout.Infinite, Timeout.Infinite);
            m_clock.Reset();
            m_nStartPosition = nPosition;
            m_status = status;
        }

        private void OnEndTimer(object state)
        {
            Control window = Control.FromHandle(m_hWnd);
            if (window == null || window.IsDisposed)
            {
                return;
            }
            window.BeginInvoke((MethodInvoker)delegate
            {
                // A pause, stop or seek since the timer was set leaves the player short of the end.
                if (m_status != SndStatus.Working || Position < m_nDuration || window.IsDisposed)
                {
                    return;
                }
                Stop();
                Message m = Message.Create(window.Handle, MM_MCINOTIFY, (IntPtr)1, IntPtr.Zero);
                object[] args = new object[] { m };
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, args);
            });
        }
    }
}
