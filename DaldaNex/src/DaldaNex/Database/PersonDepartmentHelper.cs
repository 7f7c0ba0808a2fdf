using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;

namespace DaldaNex.Database
{
    public class PersonDepartmentHelper
    {
        public static void CreatePersonDepartmentTable(SQLiteConnection conn)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(conn);
                // Read by index: 0 ID, 1 EnterCode, 2 EmpId, 3 DepId.
                command.CommandText = "Create Table IF NOT EXISTS PersonDepartment(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,EmpId varchar(256),DepId varchar(256),UNIQUE(EnterCode,EmpId,DepId));";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("Create person department table failed, cause=> " + e.Message);
            }
        }

        /// <summary>
        /// 处理人员所在部门数据，生成的命令由调用方在事务中依次执行
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="commands"></param>
        /// <param name="op"></param>
        public static void HandlePersonDepartmentInfo(JObject jo, List<SQLiteCommand> commands, string op)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            switch (op)
            {
                // A link has no other fields, so a modify writes it again like an add.
                case "a"://add
                case "m"://modify
                    cmd.CommandText = "replace into PersonDepartment (EnterCode,EmpId,DepId) Values(@EnterCode,@EmpId,@DepId)";
                    break;
                case "d"://delete
                    cmd.CommandText = "delete from PersonDepartment where EnterCode=@EnterCode and EmpId=@EmpId and DepId=@DepId";
                    break;
                default:
                    return;
            }

            cmd.Parameters.Add(new SQLiteParameter("@EnterCode", GetValue(jo, "enter_code")));
            cmd.Parameters.Add(new SQLiteParameter("@EmpId", GetValue(jo, "empid")));
            cmd.Parameters.Add(new SQLiteParameter("@DepId", GetValue(jo, "deptid")));
            commands.Add(cmd);
        }

        private static string GetValue(JObject jo, string key)
        {
            return jo[key] != null ? jo[key].ToString() : string.Empty;
        }
    }
}
