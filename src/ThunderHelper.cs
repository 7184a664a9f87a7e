/*
 * Wraps a download client's COM automation agent and its installed executable. The constructor
 * creates the agent once, trying a 32-bit ProgID and then a 64-bit one. AddTask and CommitTasks2
 * call the agent's members by name through late binding, doing nothing when creation failed.
 * IsThunderRuning and RunThunder do not use the agent: each reads the executable path from the
 * registry, first under HKEY_CURRENT_USER and then HKEY_LOCAL_MACHINE. IsThunderRuning then looks
 * for a running process with that name, and RunThunder starts the executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace NewConceptEnglish
{
    ///<summary>
    ///Thunder 接口操作类
    ///</summary>
    public class ThunderHelper
    {
        private Type ThunderAgent;
        private object objThunderAgent;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ThunderHelper()
        {  
            // 试识构造 32 位迅雷进程
            bool blnCreate = true;
            try
            {
                // GetTypeFromProgID returns null instead of throwing when the ProgID is not
                // registered. CreateInstance then throws, and the catch turns that failure into
                // the 64-bit attempt.
                this.ThunderAgent = Type.GetTypeFromProgID("ThunderAgent.Agent");
                this.objThunderAgent = Activator.CreateInstance(this.ThunderAgent);
            }
            catch (Exception)
            {
                blnCreate = false;
            }

            if (!blnCreate)
            {
                // 若构造32位迅雷进程失败，说明机器是 64 位的，试识构造 64 位迅雷进程
                try
                {
                    // If this also fails, the exception is discarded and objThunderAgent stays
                    // null, which makes IsHaveThunder return false and both agent calls no-ops.
                    this.ThunderAgent = Type.GetTypeFromProgID("ThunderAgent.Agent64");
                    this.objThunderAgent = Activator.CreateInstance(this.ThunderAgent);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 检查Thunder是否已安装到本机上
        /// </summary>
        /// <returns>true代表已安装，false代表未安装</returns>
        public bool IsHaveThunder()
        {
            // Reports only whether the agent object was created in the constructor; it does not
            // check the registry or the disk.
            if (objThunderAgent == null)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// 检查Thunder是否已运行
        /// </summary>
        /// <returns></returns>
        public bool IsThunderRuning()
        {
            string strThunderPath = "";
            // The per-user key is read first; the machine-wide OEM key is read only when the first
            // gave no value or did not exist.
            RegistryKey rkey = Registry.CurrentUser.OpenSubKey("Software\\Thunder Network\\Thunder\\");
            if (rkey != null)
            {
                object objValue = rkey.GetValue("Path");
                if (objValue != null)
                {
                    strThunderPath = objValue.ToString();
                }
                rkey.Close();
            }

            if (strThunderPath.Length == 0)
            {
                RegistryKey rkey2 = Registry.LocalMachine.OpenSubKey("Software\\Thunder Network\\ThunderOem\\thunder_backwnd\\");
                if (rkey2 != null)
                {
                    object objValue = rkey2.GetValue("Path");
                    if (objValue != null)
                    {
                        strThunderPath = objValue.ToString();
                    }
                    rkey2.Close();
                }
            }

            // The path must name an existing file; a missing value or a stale path returns false
            // without any process lookup.
            if (strThunderPath != null && strThunderPath.Length > 0 && File.Exists(strThunderPath))
            {
                FileInfo fia = new FileInfo(strThunderPath);
                // Cuts the file name at its last dot to get a process name; for example,
                // D:\App\Client.exe gives Client, the form GetProcessesByName expects.
                string runfilename = fia.Name.Remove(fia.Name.LastIndexOf('.'));

                Process[] pps =Process.GetProcessesByName(runfilename);
                // Any process with that name counts, regardless of its path or owner.
                if (pps.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 运行 Thunder 进程
        /// </summary>
        public bool RunThunder()
        {
            // Repeats IsThunderRuning's path lookup with the same two registry keys and the same
            // fallback order.
            string strThunderPath = "";
            RegistryKey rkey = Registry.CurrentUser.OpenSubKey("Software\\Thunder Network\\Thunder\\");
            if (rkey != null)
            {
                object objValue = rkey.GetValue("Path");
                if (objValue != null)
                {
                    strThunderPath = objValue.ToString();
                }
                rkey.Close();
            }

            if (strThunderPath.Length == 0)
            {
                RegistryKey rkey2 = Registry.LocalMachine.OpenSubKey("Software\\Thunder Network\\ThunderOem\\thunder_backwnd\\");
                if (rkey2 != null)
                {
                    object objValue = rkey2.GetValue("Path");
                    if (objValue != null)
                    {
                        strThunderPath = objValue.ToString();
                    }
                    rkey2.Close();
                }
            }

            if (strThunderPath != null && strThunderPath.Length > 0 && File.Exists(strThunderPath))
            {
                ProcessStartInfo info = new ProcessStartInfo();
                // The program is started by its bare file name, with the working directory set to
                // the folder that holds it.
                info.FileName = System.IO.Path.GetFileName(strThunderPath);

                info.WorkingDirectory = System.IO.Path.GetDirectoryName(strThunderPath);
                try
                {
                    Process pro = Process.Start(info);
                    // Blocks the caller for up to 10 seconds or until the started process exits.
                    // The wait result is not checked, so true is returned once Start succeeds.
                    pro.WaitForExit(10000);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // A launch failure reported as Win32Exception yields false; other exception
                    // types propagate to the caller.
                    return false;
                }

                return true;
            }

            return false;
        }

        ///<summary>
        ///创建下载任务
        ///</summary>
        ///<param name="strUrl">被下载的文件的URL地址</param>
        ///<param name="strFileName">文件名</param>
        ///<param name="strPath">保存路径</param>
        public void AddTask(string strUrl, string strFileName, string strPath)
        {
            if (objThunderAgent == null)
            {
                return;
            }
            
            // A null or empty URL is ignored without error.
            if (strUrl != null && strUrl.Length > 0)
            {
                // AddTask5 takes 14 positional arguments. Only the first three come from the
                // caller (URL, file name and save folder); the rest are fixed values passed
                // unchanged on every call.
                object[] aParams = new Object[14];
                aParams[0] = strUrl;
                aParams[1] = strFileName;
                aParams[2] = strPath;
                aParams[3] = "www.ixdano.example";
                aParams[4] = "http://www.ixdano.example";
                aParams[5] = -1;
                aParams[6] = 0;
                aParams[7] = -1;
                aParams[8] = "";
                aParams[9] = "";
                aParams[10] = "";
                aParams[11] = 1;
                aParams[12] = "";
                aParams[13] = -1;

                // InvokeMember resolves AddTask5 at run time, so a missing member or a wrong
                // argument count surfaces as an exception here rather than at compile time.
                this.ThunderAgent.InvokeMember("AddTask5", BindingFlags.InvokeMethod, null, this.objThunderAgent, aParams);
            }
        }

        ///<summary>
        ///加载任务
        ///</summary>
        public void CommitTasks2()
        {
            if (objThunderAgent == null)
            {
                return;
            }

            object[] aParams = new Object[1];
            aParams[0] = 1;
            // Invokes CommitTasks2 with the single argument 1, through the same late binding as
            // AddTask.
            this.ThunderAgent.InvokeMember("CommitTasks2", BindingFlags.InvokeMethod, null, this.objThunderAgent, aParams);
        }
    }
}
