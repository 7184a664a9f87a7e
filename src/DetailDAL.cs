/*
 * Reads per-lesson detail content as a binary blob from a local SQLite database and writes it to a
 * uniquely named .mht file under the roaming application-data folder. The constructor opens a
 * single connection that GetOriginalDetail reuses for every query, so the database file must exist
 * before an instance is created.
 */
using System;
using System.Data;
using System.IO;
using System.Data.SQLite;
using System.Text;

namespace NewConceptEnglish
{
    /// <summary>
    /// Lesson 详细讲解数据访问类。
    /// </summary>
    class DetailDAL
    {
        private SQLiteConnection conn;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public DetailDAL()
        {
            // The database path is built from the process's current working directory, not the
            // executable's folder, so a changed working directory points at a different file.
            string strPath = Directory.GetCurrentDirectory();
            strPath += @"\res\db\";

            string dbFileName = strPath + @"context.db";

            conn = new SQLiteConnection();
            SQLiteConnectionStringBuilder connBuilder = new SQLiteConnectionStringBuilder();
            connBuilder.DataSource = dbFileName;

            conn.ConnectionString = connBuilder.ToString();

            // The connection stays open for the object's lifetime; nothing in this class closes
            // it.
            conn.Open();
        }

        /// <summary>
        /// 获取指定课程的课文详解。
        /// </summary>
        /// <param name="strKey">取得原文的Key。</param>
        /// <returns>课文详解所在的临时文件的绝对路径。调用程序负责执行删除操作和管理临时文件。</returns>
        public string GetOriginalDetail(string strKey)
        {
            string strPath = Environment.GetEnvironmentVariable("appdata");
            strPath += @"\ixdano\tmpdata\";
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }

            // The name embeds the tick count; for example, a count of 123456 gives
            // detail123456.mht. Two calls within the same tick produce the same name, and the
            // later write replaces the earlier file.
            string strFile = String.Format("detail{0:D}.mht", KeyboardHook.Win32API.GetTickCount());
            string strData = strPath + strFile;
            // File.Delete does nothing when the file is absent, so this only clears a leftover
            // file with the same name.
            File.Delete(strData);

            SQLiteCommand cmd;
            SQLiteDataReader reader;
            try
            {
                cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT lesson_detail FROM lesson_detail WHERE lesson_index=@LessonIndex;";
                // The key is bound as a parameter, not spliced into the SQL text.
                cmd.Parameters.Add(new SQLiteParameter("LessonIndex", strKey));

                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // Calling GetBytes with a null buffer returns the blob's total length, which
                    // sizes the array that the second call fills.
                    int nLen = (int)reader.GetBytes(0, 0, null, 0, 0);
                    byte[] result = new byte[nLen];
                    reader.GetBytes(0, 0, result, 0, nLen);

                    // FileMode.Create truncates the file, so when several rows match, the file
                    // holds only the last one.
                    FileStream fs = new FileStream(strData, FileMode.Create, FileAccess.Write);
                    fs.Write(result, 0, nLen);
                    fs.Close();
                }

                reader.Close();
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

            // The path is returned even when no row matched or an exception was swallowed; in
            // those cases the file may not exist, so callers should check before opening it.
            return strData;
        }
    }
}
