using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;

namespace DaldaNex.Database
{
    public class PersonVirtualGroupHelper
    {
        public static void CreatePersonVirtualGroupHeTable(SQLiteConnection conn)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(conn);
                // Read by index: 0 ID, 1 EnterCode, 2 EmpId, 3 GroupId, 4 SubType.
                command.CommandText = "Create Table IF NOT EXISTS PersonVirtualGroup(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,EmpId varchar(256),GroupId varchar(512),SubType varchar(256),UNIQUE(EnterCode,EmpId,GroupId));";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("Create person virtual group table failed, cause=> " + e.Message);
            }
        }

        /// <summary>
        /// 处理人员所在虚拟群组数据，生成的命令由调用方在事务中依次执行
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="commands"></param>
        /// <param name="op"></param>
        public static void HandlePersonVirtualGroupInfo(JObject jo, List<SQLiteCommand> commands, string op)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            switch (op)
            {
                case "a"://add
                case "m"://modify
                    cmd.CommandText = "replace into PersonVirtualGroup (EnterCode,EmpId,GroupId,SubType) Values(@EnterCode,@EmpId,@GroupId,@SubType)";
                    cmd.Parameters.Add(new SQLiteParameter("@SubType", GetValue(jo, "sub_type")));
                    break;
                case "d"://delete
                    cmd.CommandText = "delete from PersonVirtualGroup where EnterCode=@EnterCode and EmpId=@EmpId and GroupId=@GroupId";
                    break;
                default:
                    return;
            }

            // The group keys are spelled as in the virtual group records ("vgroudid").
            cmd.Parameters.Add(new SQLiteParameter("@EnterCode", GetValue(jo, "enter_code")));
            cmd.Parameters.Add(new SQLiteParameter("@EmpId", GetValue(jo, "empid")));
            cmd.Parameters.Add(new SQLiteParameter("@GroupId", GetValue(jo, "vgroudid")));
            commands.Add(cmd);
        }

        private static string GetValue(JObject jo, string key)
        {
            return jo[key] != null ? jo[key].ToString() : string.Empty;
        }
    }
}
