using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;

namespace DaldaNex.Database
{
    public class DepartmentHelper
    {
        public static void CreateDepartmentTable(SQLiteConnection conn)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(conn);
                // Read by index: 0 ID, 1 EnterCode, 2 DepName, 3 DepId, 4 DepSeq, 5 ParentID,
                // 6 UpperDepIds.
                command.CommandText = "Create Table IF NOT EXISTS Department(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,DepName varchar(256),DepId varchar(256),DepSeq varchar(256),ParentID varchar(256),UpperDepIds varchar(1024),UNIQUE(EnterCode,DepId));";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("Create department table failed, cause=> " + e.Message);
            }
        }

        /// <summary>
        /// 处理部门数据，生成的命令由调用方在事务中依次执行
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="commands"></param>
        /// <param name="op"></param>
        public static void HandleDepartmentInfo(JObject jo, List<SQLiteCommand> commands, string op)
        {
            Department department = GenerateDepartmentInfo(jo);
            SQLiteCommand cmd = new SQLiteCommand();

            switch (op)
            {
                case "a"://add
                    cmd.CommandText = "replace into Department (EnterCode,DepName,DepId,DepSeq,ParentID,UpperDepIds) Values(@EnterCode,@DepName,@DepId,@DepSeq,@ParentID,@UpperDepIds)";
                    break;
                case "m"://modify
                    cmd.CommandText = "update Department set DepName=@DepName,DepSeq=@DepSeq,ParentID=@ParentID,UpperDepIds=@UpperDepIds where EnterCode=@EnterCode and DepId=@DepId";
                    break;
                case "d"://delete
                    cmd.CommandText = "delete from Department where EnterCode=@EnterCode and DepId=@DepId";
                    break;
                default:
                    return;
            }

            cmd.Parameters.Add(new SQLiteParameter("@EnterCode", department.EnterCode));
            cmd.Parameters.Add(new SQLiteParameter("@DepId", department.DepId));
            if (op != "d")
            {
                cmd.Parameters.Add(new SQLiteParameter("@DepName", department.Name));
                cmd.Parameters.Add(new SQLiteParameter("@DepSeq", department.Sequence));
                cmd.Parameters.Add(new SQLiteParameter("@ParentID", department.ParentID));
                cmd.Parameters.Add(new SQLiteParameter("@UpperDepIds", department.UpperDepIds));
            }
            commands.Add(cmd);
        }

        /// <summary>
        /// Missing keys become empty text, so the readers' GetString never meets a NULL.
        /// </summary>
        private static Department GenerateDepartmentInfo(JObject jo)
        {
            Department department = new Department();
            department.EnterCode = GetValue(jo, "enter_code");
            department.DepId = GetValue(jo, "deptid");
            department.Name = GetValue(jo, "deptname");
            department.Sequence = GetValue(jo, "deptseq");
            department.ParentID = GetValue(jo, "parentid");
            department.UpperDepIds = GetValue(jo, "upperdeptids");
            return department;
        }

        private static string GetValue(JObject jo, string key)
        {
            return jo[key] != null ? jo[key].ToString() : string.Empty;
        }
    }
}
