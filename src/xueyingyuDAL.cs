/*
 * Stores user settings as text key/value pairs in a SQLite file under the user's application data
 * folder. The constructor creates the folder and database file if they are missing and opens one
 * connection that the object keeps. It then creates the two-column nce table when sqlite_master
 * lists no table of that name. GetUserInfoByKey and SetUserInfoByKey run parameterized commands on
 * that shared connection. Reads fall back to a default supplied by the caller, and writes try an
 * update before an insert.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Data.SQLite;

namespace NewConceptEnglish
{
    class xueyingyuDAL
    {
        /// <summary>
        /// Opened in the constructor and used by every method; nothing in this class closes it.
        /// </summary>
        private SQLiteConnection conn;

        public xueyingyuDAL()
        {
            // The database lives at %APPDATA%\ixdano\ixdano.db. The file and folder are
            // created on first use.
            string szExeAppData = System.Environment.GetEnvironmentVariable("appdata");
            szExeAppData = szExeAppData + "\\ixdano\\";
            string szDBFile = szExeAppData + "ixdano.db";
            if (!File.Exists(szDBFile))
            {
                if (!Directory.Exists(szExeAppData))
                {
                    Directory.CreateDirectory(szExeAppData);
                }
                // CreateFile only makes an empty database file; the table is created after the
                // connection opens.
                SQLiteConnection.CreateFile(szDBFile);
            }
            conn = new SQLiteConnection();
            SQLiteConnectionStringBuilder scsb = new SQLiteConnectionStringBuilder();
            scsb.DataSource = szDBFile;
            conn.ConnectionString = scsb.ToString();
            conn.Open();
            // This check has to follow Open because it queries the open connection.
            if (!IsUserInfoTableExist())
            {
                CreateTable();
            }
        }
        private void CreateTable()
        {

            SQLiteCommand sqlitecomm = conn.CreateCommand();
            try
            {
                // The table has no key constraint, so keys stay unique only because
                // SetUserInfoByKey updates before it inserts; a SQLite error here, such as the
                // table already existing, is swallowed.
                sqlitecomm.CommandText = "CREATE TABLE 'main'.'nce' ('userinfo' TEXT, 'uservalue' TEXT )";
                sqlitecomm.ExecuteNonQuery();
            }
            catch (SQLiteException)
            {
            }
        }
        private bool IsUserInfoTableExist()
        {

            SQLiteCommand comd = conn.CreateCommand();
            // The count is 0 or 1 for a single table name, and Convert turns the scalar result
            // into an int.
            comd.CommandText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='nce';";
            int count = Convert.ToInt32(comd.ExecuteScalar());
            if (count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the value of the first matching row, or strDefault when no row matches or any
        /// exception is thrown.
        /// </summary>
        public string GetUserInfoByKey(string key, string strDefault)
        {
            string strRet = strDefault;
            try
            {
                SQLiteCommand comd = conn.CreateCommand();
                comd.CommandText = "SELECT uservalue FROM nce WHERE userinfo=@UserInfo;";
                comd.Parameters.Add(new SQLiteParameter("UserInfo", key));
                SQLiteDataReader reader = comd.ExecuteReader();
                if (reader.Read())
                {
                    strRet = reader.GetString(0);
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
            return strRet;
        }
        /// <summary>
        /// An UPDATE that changes exactly one row returns true at once. When it changes none,
        /// including when it throws, the key is inserted, and true then means the insert added one
        /// row.
        /// </summary>
        public bool SetUserInfoByKey(string key, string strValue)
        {
            int resultCount = 0;

            try
            {
                SQLiteCommand comd = conn.CreateCommand();
                comd.CommandText = "UPDATE nce set uservalue=@UserValue where userinfo=@UserInfo;";
                comd.Parameters.Add(new SQLiteParameter("UserValue", strValue));
                comd.Parameters.Add(new SQLiteParameter("UserInfo", key));
                resultCount = comd.ExecuteNonQuery();
                if (resultCount == 1)
                {
                    return true;
                }

            }
            catch (SQLiteException)
            {
            }

            // Only a zero count leads to an insert; if the update changed two or more duplicate
            // rows, nothing is inserted and the method returns false even though those rows were
            // updated.
            if (resultCount == 0)
            {
                try
                {
                    SQLiteCommand comd = conn.CreateCommand();
                    comd.CommandText = "INSERT INTO nce( userinfo, uservalue ) VALUES( @UserInfo, @UserValue )";
                    comd.Parameters.Add(new SQLiteParameter("UserInfo", key));
                    comd.Parameters.Add(new SQLiteParameter("UserValue", strValue));
                    resultCount = comd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                }
            }
            if (resultCount == 1)
            {
                return true;
            }
            return false;
        }
    }
}
