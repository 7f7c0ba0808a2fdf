using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace DaldaNex.Database
{
    /// <summary>
    /// 商机的本地未读数
    /// </summary>
    public class SQLiteBusiness
    {
        private static SQLiteBusiness instance = new SQLiteBusiness();
        public static SQLiteBusiness Call
        {
            get { return instance; }
        }

        private SQLiteConnection businessSQL;

        /// <summary>
        /// 打开当前用户的商机数据库(登录后)
        /// </summary>
        public void InitilizeSQL()
        {
            businessSQL = SqlliteHelper.OpenUserDatabase("business",
                "Create Table IF NOT EXISTS BusinessUnRead(ID INTEGER PRIMARY KEY AUTOINCREMENT,GroupAccount varchar(512) NOT NULL,BusinessId varchar(50),UnReadCount INTEGER );");
        }

        /// <summary>
        /// 查询商机未读数, 返回null表示数据库未打开或查询失败
        /// </summary>
        public List<BusinessUnread> QueryAllBusinessUnreadCount(List<string> ids)
        {
            if (null == businessSQL)
            {
                return null;
            }
            List<BusinessUnread> list = new List<BusinessUnread>();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(businessSQL);
                List<string> names = new List<string>();
                foreach (string id in ids)
                {
                    string name = "@BusinessId" + names.Count;
                    names.Add(name);
                    cmd.Parameters.Add(new SQLiteParameter(name, id));
                }
                cmd.CommandText = "select * from BusinessUnRead where BusinessId in (" + string.Join(",", names) + ");";
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    BusinessUnread item = new BusinessUnread();
                    item.GroupAccount = reader.GetString(1);
                    if (!reader.IsDBNull(2))
                        item.BusinessId = reader.GetString(2);
                    if (!reader.IsDBNull(3))
                        item.UnreadCount = reader.GetInt32(3);
                    list.Add(item);
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query business unread count failed,the reason is:" + e.Message);
                return null;
            }
            return list;
        }

        /// <summary>
        /// 保存商机未读数
        /// </summary>
        public void UpdateBusinessUnreadCount(string groupAccount, string businessId, int count)
        {
            SqlliteHelper.SaveUnreadCount(businessSQL, "BusinessUnRead", "BusinessId", businessId, groupAccount, count);
        }
    }

    /// <summary>
    /// 商机未读记录
    /// </summary>
    public class BusinessUnread
    {
        public string GroupAccount { get; set; }
        public string BusinessId { get; set; }
        public int UnreadCount { get; set; }
    }
}
