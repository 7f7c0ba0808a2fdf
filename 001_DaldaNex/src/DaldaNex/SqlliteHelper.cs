using System;
using System.Data.SQLite;
using System.IO;
using DaldaNex.Helper;

namespace DaldaNex
{
    public static class SqlliteHelper
    {
        /// <summary>
        /// 清空本地消息相关的数据表(切换租户时)
        /// </summary>
        public static void DeleteTableAll()
        {
            Global.SQLiteClient.DeleteTableAll();
        }

        /// <summary>
        /// 打开当前用户的数据库 ResourceDir\History\用户名\name.db3 并建表, 失败时返回null
        /// </summary>
        internal static SQLiteConnection OpenUserDatabase(string name, string createSql)
        {
            SQLiteConnection sql = null;
            try
            {
                string path = Global.ResourceDir + "History\\" + ConfigManager.CurrentUserName;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string database = path + "\\" + name + ".db3";
                if (!File.Exists(database))
                {
                    SQLiteConnection.CreateFile(database);
                }
                sql = new SQLiteConnection();
                SQLiteConnectionStringBuilder conn = new SQLiteConnectionStringBuilder();
                conn.DataSource = database;
                sql.ConnectionString = conn.ToString();
                sql.Open();
                SQLiteCommand cmd = new SQLiteCommand(sql);
                cmd.CommandText = createSql;
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("init " + name + " sql failed,the reason is:" + e.Message);
                if (sql != null)
                {
                    sql.Close();
                }
                sql = null;
            }
            return sql;
        }
    }
}
