/*
 * Drives a single winmm MCI device under the alias "song" for playing an audio file, recording and
 * volume control. FilePathName or FilePath must be set and OpenFile called first. OpenFile closes
 * every MCI device, opens the file by its short path and sets millisecond time format. FileState
 * records the last command issued and decides whether a play call starts playback or resumes it.
 * Public times are whole seconds, multiplied by 1000 for MCI. Commands with "notify" pass
 * nCallbackHandle as the callback window so that window receives completion notices. Record reuses
 * the same alias, which closes any open file.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace NewConceptEnglish
{
    public class Song
    {
        /// <summary>
        /// The second argument is the output buffer, which is why OpenFile pads the string before
        /// the call.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(string lpszLongPath, string shortFile, int cchBuffer);
        [DllImport("winmm.dll", CharSet = CharSet.Auto)]
        public static extern int mciSendString(string lpstrCommand, string lpstrReturnString, int uReturnLength, int hwndCallback);
        public enum StatusState : int
        {
            Playing = 1,//正播放
            Paused = 2,
            Stopped = 3,
        }
        /// <summary>
        /// Updated only by this class's own commands, so it still says Playing after a track has
        /// finished on its own.
        /// </summary>
        public StatusState FileState;
        public string FilePath;
        /// <summary>
        /// Window handle passed as the callback for "notify" commands; the other commands pass 0
        /// and send no notice.
        /// </summary>
        private int nCallbackHandle;
        /// <summary>
        /// Write-only alias of FilePath.
        /// </summary>
        public string FilePathName
        {
            set { FilePath = value; }
        }
        public Song(int hHandle)
        {
            nCallbackHandle = hHandle;
        }

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        private String ShortPathName = "";
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        private String TotalLength = "";
        //中间变量
        [MarshalAs(UnmanagedType.LPTStr)]
        private String StrTemp = "";
        public void OpenFile()
        {
            try
            {
                // The padded string serves as the output buffer of GetShortPathName, so it must
                // hold 255 blank characters before each call.
                ShortPathName = "";
                ShortPathName = ShortPathName.PadLeft(255, Convert.ToChar(" "));
                // StrTemp is the return buffer for the MCI calls that follow and is padded to 127
                // characters.
                StrTemp = StrTemp.PadLeft(127, Convert.ToChar(" "));
                GetShortPathName(FilePath, ShortPathName, ShortPathName.Length);
                String FileNameTemp = ShortPathName;
                // GetPath trims the padding and drops the last remaining character before the path
                // goes into the open command.
                FileNameTemp = GetPath(FileNameTemp);
                //音频操作
                mciSendString("close all", StrTemp, StrTemp.Length, 0);
                //打开文件
                mciSendString("open " + FileNameTemp + " alias song", StrTemp, StrTemp.Length, 0);
                //以毫秒为单位
                mciSendString("set song time format milliseconds", StrTemp, StrTemp.Length, 0);
                // 状态改为停止
                FileState = StatusState.Stopped;
            }
            catch
            {
                MessageBox.Show("文件打开失败，可能不支持此文件的播放！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void Play()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Speed 1000 is normal rate and undoes any earlier half or double speed setting.
            mciSendString("set song speed 1000", StrTemp, StrTemp.Length, 0);
            // When already Playing, neither branch runs, so only the speed changes and playback
            // carries on.
            if (FileState == StatusState.Stopped)
            {
                mciSendString("play song notify", StrTemp, StrTemp.Length, nCallbackHandle);
            }
            else if (FileState == StatusState.Paused)
            {
                mciSendString("resume song", StrTemp, StrTemp.Length, 0);
            }
            FileState = StatusState.Playing;
        }
        public void Play(int StartTime)
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Playing is treated like Stopped, so a running track restarts at the new point;
            // Paused resumes and ignores StartTime.
            if (FileState == StatusState.Stopped || FileState == StatusState.Playing)
            {
                // For example StartTime 12 gives "play song from 12000 notify".
                String Text = "play song from " + Convert.ToString(StartTime * 1000) + " notify";
                mciSendString(Text, StrTemp, StrTemp.Length, nCallbackHandle);
            }
            else if (FileState == StatusState.Paused)
            {
                mciSendString("resume song", StrTemp, StrTemp.Length, 0);
            }
            FileState = StatusState.Playing;
        }
        public void Play(int StartTime, int EndTime)
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Always issues a play for the range, whatever the current state; for example 3 and 8
            // play from 3000 to 8000 ms.
            mciSendString("play song notify from " + Convert.ToString(StartTime * 1000) + " to " + Convert.ToString(EndTime * 1000), StrTemp, StrTemp.Length, nCallbackHandle);
            FileState = StatusState.Playing;
        }
        public void PlayHalfSpeed()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Speed 500 plays at half the normal rate; the state logic matches Play().
            mciSendString("set song speed 500", StrTemp, StrTemp.Length, 0);
            if (FileState == StatusState.Stopped)
            {
                mciSendString("play song notify", StrTemp, StrTemp.Length, nCallbackHandle);
            }
            else if (FileState == StatusState.Paused)
            {
                mciSendString("resume song", StrTemp, StrTemp.Length, 0);
            }
            FileState = StatusState.Playing;
        }

        public void PlayDoubleSpeed()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Speed 2000 plays at twice the normal rate.
            mciSendString("set song speed 2000", StrTemp, StrTemp.Length, 0);
            if (FileState == StatusState.Stopped)
            {
                mciSendString("play song notify", StrTemp, StrTemp.Length, nCallbackHandle);
            }
            else if (FileState == StatusState.Paused)
            {
                mciSendString("resume song", StrTemp, StrTemp.Length, 0);
            }
            FileState = StatusState.Playing;
        }
        public void Stop()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Closes the device, so OpenFile must be called again before another play.
            mciSendString("close song", StrTemp, 128, 0);
            mciSendString("close all", StrTemp, 128, 0);
            FileState = StatusState.Stopped;
        }

        public void Pause()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Marks Paused so the next play call sends "resume" and continues from the current
            // position.
            mciSendString("pause song", StrTemp, StrTemp.Length, 0);
            FileState = StatusState.Paused;
        }
        public int Duration
        {
            get
            {
                TotalLength = "";
                TotalLength = TotalLength.PadLeft(128, Convert.ToChar(" "));
                // MCI returns the length as millisecond text; for example "83500" gives 83
                // seconds, with the fraction dropped.
                mciSendString("status song length", TotalLength, TotalLength.Length, 0);
                TotalLength = TotalLength.Trim();
                // A blank reply, such as when no file is open, gives 0.
                if (TotalLength == "") return 0;
                return (int)(Convert.ToDouble(TotalLength) / 1000);
            }
        }
        public int CurrentPosition
        {
            get
            {
                TotalLength = "";
                TotalLength = TotalLength.PadLeft(128, Convert.ToChar(" "));
                // The reply is not divided by 1000, so this getter returns milliseconds while the
                // setter takes seconds.
                mciSendString("status song position", TotalLength, TotalLength.Length, 0);
                try
                {
                    // A blank reply, a literal "\0" text or any parse failure yields 0.
                    if (TotalLength == "" || TotalLength.Trim() == "\\0") return 0;

                    return (int)Convert.ToDouble(TotalLength.Trim());
                }
                catch (Exception)
                {
                }
                return 0;
            }
            set
            {
                TotalLength = "";
                TotalLength = TotalLength.PadLeft(128, Convert.ToChar(" "));
                // The value is in seconds, for example 30 seeks to 30000 ms.
                String Text = "seek song to " + Convert.ToString(value * 1000);
                mciSendString(Text, TotalLength, TotalLength.Length, 0);
                //如果正在播放中，直接转播。
                if (FileState == StatusState.Playing) mciSendString("play song notify", TotalLength, TotalLength.Length, nCallbackHandle);
            }
        }
        public string FileName
        {
            get
            {
                // Returns the text between the last backslash and the last dot, for example "b"
                // from "C:\a\b.mp3".
                int nSlashIndex = FilePath.LastIndexOf("\\");
                int nDotIndex = FilePath.LastIndexOf(".");
                return FilePath.Substring(nSlashIndex + 1, nDotIndex - nSlashIndex - 1);
            }
        }
        public int Status()
        {
            // The numeric value of FileState: 1 playing, 2 paused, 3 stopped.
            return (int)FileState;
        }
        #region 录音
        /// <summary>
        /// Blocks the caller for about Time seconds while recording, then plays the recording back.
        /// </summary>
        public void Record(int Time)
        {
            try
            {
                StrTemp = "";
                StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
                // Closing all devices first means any open audio file is lost; OpenFile is needed
                // to play it again.
                mciSendString("close all", StrTemp, StrTemp.Length, 0);
                mciSendString("open new type waveaudio alias song", StrTemp, StrTemp.Length, 0);
                //以毫秒为单位，设置位移频率及bit率
                mciSendString("set song time format milliseconds bitspersample 8 samplespersec 11025", StrTemp, 1024, 0);
                //设置为双声道
                mciSendString("set song channels 2", StrTemp, StrTemp.Length, 0);
                // Asks MCI to record up to Time seconds, for example Time 5 records to 5000 ms.
                mciSendString("record song to " + Convert.ToString(Time * 1000), StrTemp, StrTemp.Length, 0);
                int CurrTimer = System.Environment.TickCount;
                while (true)
                {
                    // Waits until more than Time times 1000 ms have passed by tick count, then
                    // stops and plays back from 1 ms with a notice to the callback window.
                    if (System.Environment.TickCount - CurrTimer > Time * 1000)
                    {
                        mciSendString("stop song", StrTemp, StrTemp.Length, 0);
                        mciSendString("play song notify from 1", StrTemp, StrTemp.Length, nCallbackHandle);
                        break;
                    }
                    // Pumps the message loop so the window stays responsive during the wait.
                    Application.DoEvents();
                }
            }
            catch
            {
                MessageBox.Show("在录音操作时，产生一个错误！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void Recordplay()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Replays the current recording from 1 ms with notify, the same steps that end Record.
            mciSendString("stop song", StrTemp, StrTemp.Length, 0);
            mciSendString("play song notify from 1", StrTemp, StrTemp.Length, nCallbackHandle);
        }
        #endregion

        #region 音量大小
        public int TheVolume()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            mciSendString("status song volume", StrTemp, StrTemp.Length, 0);
            String itxt = StrTemp.Trim();
            // The status reply is trimmed and parsed as a whole number.
            return Convert.ToInt32(itxt);
        }
        public void SetVolume(int volume)
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            int iVol = volume;
            // Clamps to the MCI range 0 to 1000; for example 1500 becomes 1000 and -20 becomes 0.
            if (iVol > 1000) iVol = 1000;
            if (iVol < 0) iVol = 0;
            mciSendString("setaudio song volume to " + Convert.ToString(iVol), StrTemp, StrTemp.Length, 0);
        }
        public void VolumeOff()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            // Switches the device's audio output off; VolumeOn switches it back on.
            mciSendString("setaudio song off", StrTemp, StrTemp.Length, 0);
        }
        public void VolumeOn()
        {
            StrTemp = "";
            StrTemp = StrTemp.PadLeft(128, Convert.ToChar(" "));
            mciSendString("setaudio song on", StrTemp, StrTemp.Length, 0);
        }
        #endregion
        #region 获取路径
        private string GetPath(string FileNameTemp)
        {
            // Empty input gives an empty result; otherwise spaces are trimmed and one more
            // trailing character is removed, for example "abcd  " becomes "abc".
            if (FileNameTemp.Length < 1) return "";
            FileNameTemp = FileNameTemp.Trim();
            FileNameTemp = FileNameTemp.Substring(0, FileNameTemp.Length - 1);
            return FileNameTemp;
        }
        #endregion
    }
}
