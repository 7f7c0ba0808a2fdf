using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace DaldaNex.Database
{
    /// <summary>
    /// 项目圈、需求圈的本地未读数
    /// </summary>
    public class SQLiteCircle
    {
        private static SQLiteCircle instance = new SQLiteCircle();
        public static SQLiteCircle Call
        {
            get { return instance; }
        }

        private SQLiteConnection circleSQL;

        /// <summary>
        /// 打开当前用户的圈子数据库(登录后)
        /// </summary>
        public void InitilizeSQL()
        {
            circleSQL = SqlliteHelper.OpenUserDatabase("circle",
                "Create Table IF NOT EXISTS RequirementCircleUnRead(ID INTEGER PRIMARY KEY AUTOINCREMENT,GroupAccount varchar(512) NOT NULL,CircleId  varchar(50),UnReadCount INTEGER );" +
                "Create Table IF NOT EXISTS ProjectCircleUnRead(ID INTEGER PRIMARY KEY AUTOINCREMENT,GroupAccount varchar(512) NOT NULL,CircleId  varchar(50),UnReadCount INTEGER );");
        }

        /// <summary>
        /// 查询项目圈未读数, 返回null表示数据库未打开或查询失败
        /// </summary>
        public List<CircleUnread> QueryAllProjectCircleUnreadCount(List<string> ids)
        {
            if (null == circleSQL)
            {
                return null;
            }
            List<CircleUnread> list = new List<CircleUnread>();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(circleSQL);
                List<string> names = new List<string>();
                foreach (string id in ids)
                {
                    string name = "@CircleId" + names.Count;
                    names.Add(name);
                    cmd.Parameters.Add(new SQLiteParameter(name, id));
                }
                cmd.CommandText = "select * from ProjectCircleUnRead where CircleId in (" + string.Join(",", names) + ");";
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    CircleUnread item = new CircleUnread();
                    item.GroupAccount = reader.GetString(1);
                    if (!reader.IsDBNull(2))
                        item.CircleId = reader.GetString(2);
                    if (!reader.IsDBNull(3))
                        item.UnreadCount = reader.GetInt32(3);
                    list.Add(item);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query project circle unread count failed,the reason is:" + e.Message);
                return null;
            }
            return list;
        }

        /// <summary>
        /// 保存项目圈未读数
        /// </summary>
        public void UpdateProjectCircleUnreadCount(string circleId, string groupAccount, int count)
        {
            SqlliteHelper.SaveUnreadCount(circleSQL, "ProjectCircleUnRead", "CircleId", circleId, groupAccount, count);
        }
    }

    /// <summary>
    /// 圈子未读记录
    /// </summary>
    public class CircleUnread
    {
        public string GroupAccount { get; set; }
        public string CircleId { get; set; }
        public int UnreadCount { get; set; }
    }
}
