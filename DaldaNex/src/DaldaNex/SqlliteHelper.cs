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
                // This runs on every open, even when the file already exists. createSql must
                // succeed when the tables are already there, or the method logs an error and
                // returns null.
                cmd.CommandText = createSql;
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // On failure the connection is closed and null is returned, so every caller must
                // check for null.
                Global.Log.Error("init " + name + " sql failed,the reason is:" + e.Message);
                if (sql != null)
                {
                    sql.Close();
                }
                sql = null;
            }
            return sql;
        }

        /// <summary>
        /// 保存一条未读数记录: 有则更新, 无则插入
        /// </summary>
        internal static void SaveUnreadCount(SQLiteConnection sql, string table, string idColumn, string id, string groupAccount, int count)
        {
            // A null connection from a failed OpenUserDatabase makes the save a silent no-op.
            if (null == sql)
            {
                return;
            }
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql);
                cmd.Parameters.Add(new SQLiteParameter("@Id", id));
                // A null group account is stored as an empty string.
                cmd.Parameters.Add(new SQLiteParameter("@GroupAccount", groupAccount ?? ""));
                cmd.Parameters.Add(new SQLiteParameter("@UnReadCount", count));
                // Table and column names cannot be bound as parameters, so they are placed in the
                // text and must be valid identifiers. Only the values are bound.
                cmd.CommandText = "update " + table + " set UnReadCount=@UnReadCount, GroupAccount=@GroupAccount where " + idColumn + "=@Id;";
                // Zero rows updated means no row has this id yet. The same parameters are then
                // reused for the insert.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    cmd.CommandText = "insert into " + table + "(GroupAccount," + idColumn + ",UnReadCount) values(@GroupAccount,@Id,@UnReadCount);";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("save " + table + " failed,the reason is:" + e.Message);
            }
        }
    }
}
