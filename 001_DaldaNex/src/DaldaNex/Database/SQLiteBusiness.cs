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
    }
}
