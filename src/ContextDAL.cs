using System;
using System.IO;
using System.Data;
using System.Data.SQLite;

namespace NewConceptEnglish
{
    internal class ContextDAL
    {
        private SQLiteConnection conn;
        /// <summary>
        /// Opens context.db once and keeps the connection open for the object's lifetime, so
        /// GetOriginalContext can query it on every call.
        /// </summary>
        public ContextDAL()
        {
            // 连接数据库
            String strCurrentDir = Directory.GetCurrentDirectory();
            // The path is relative to the process's current directory, not the executable's
            // folder.
            strCurrentDir += "\\res\\db\\";

            String strDataBaseFilePath = strCurrentDir + "context.db";

            this.conn = new SQLiteConnection();

            SQLiteConnectionStringBuilder csBuilder = new SQLiteConnectionStringBuilder();
            csBuilder.DataSource = strDataBaseFilePath;
            conn.ConnectionString = csBuilder.ToString();

            conn.Open();
        }

        /// <summary>
        /// Writes the lesson_context BLOB of the row whose lesson_index equals strKey to a new .mht
        /// file under the roaming app data folder and returns that file's path.
        /// </summary>
        public String GetOriginalContext(String strKey)
        {
            // 课文的临时保存目录
            String strTmpDirPath = Environment.GetEnvironmentVariable("appdata");
            strTmpDirPath += "\\ixdano\\tmpdata\\";

            if (!Directory.Exists(strTmpDirPath))
            {
                // 如果目录不存在，新建
                Directory.CreateDirectory(strTmpDirPath);
            }

            // The GetTickCount value names the file, so a value of 12345 gives context12345.mht.
            String strFileName = String.Format("context{0:D}.mht", KeyboardHook.Win32API.GetTickCount());
            String strDestFilePath = strTmpDirPath + strFileName;

            // 先删除tmp数据目录下的同名文件
            File.Delete(strDestFilePath);

            try
            {
                // 创建查询语句
                SQLiteCommand command = conn.CreateCommand();
                command.CommandText = "SELECT lesson_context FROM lesson WHERE lesson_index=@LessonIndex;";
                command.Parameters.Add(new SQLiteParameter("LessonIndex", strKey));

                SQLiteDataReader execReader = command.ExecuteReader();

                // 读取BLOB数据写入临时文件
                while (execReader.Read())
                {
                    // 计算BLOB的长度
                    int nLen = (int)execReader.GetBytes(0, 0, null, 0, 0);
                    Byte[] bData = new Byte[nLen];

                    execReader.GetBytes(0, 0, bData, 0, nLen);

                    // FileMode.Create truncates the file, so if several rows match, only the last
                    // one's content remains.
                    FileStream fsData = new FileStream(strDestFilePath, FileMode.Create, FileAccess.Write);
                    fsData.Write(bData, 0, nLen);
                    fsData.Close();
                }

                execReader.Close();
            }
            catch (SQLiteException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }

            // The path is returned even when no row matched or an exception was caught, and in
            // those cases no file exists there.
            return strDestFilePath;
        }
    }
}
