using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Newtonsoft.Json.Linq;

namespace DaldaNex.Database
{
    public class PersonHelper
    {
        public static void CreatePersonTable(SQLiteConnection conn)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(conn);
                // The readers take columns by index after "select *", so the order matters:
                // 0 ID, 1 EnterCode, 2 EmpId, 3 Name, 4 Sex, 5 Mobile, 6 Sequence, 7 IsExpert.
                command.CommandText = "Create Table IF NOT EXISTS Person(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,EmpId varchar(256),Name varchar(256),Sex INTEGER,Mobile varchar(256),Sequence varchar(256),IsExpert varchar(16),UNIQUE(EnterCode,EmpId));";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("Create person table failed, cause=> " + e.Message);
            }
        }

        /// <summary>
        /// 处理人员数据，生成的命令由调用方在事务中依次执行
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="commands"></param>
        /// <param name="op"></param>
        public static void HandlePersonInfo(JObject jo, List<SQLiteCommand> commands, string op)
        {
            Person person = GeneratePersonInfo(jo);
            SQLiteCommand cmd = new SQLiteCommand();

            switch (op)
            {
                case "a"://add
                    cmd.CommandText = "replace into Person (EnterCode,EmpId,Name,Sex,Mobile,Sequence,IsExpert) Values(@EnterCode,@EmpId,@Name,@Sex,@Mobile,@Sequence,@IsExpert)";
                    break;
                case "m"://modify
                    cmd.CommandText = "update Person set Name=@Name,Sex=@Sex,Mobile=@Mobile,Sequence=@Sequence,IsExpert=@IsExpert where EnterCode=@EnterCode and EmpId=@EmpId";
                    break;
                case "d"://delete
                    cmd.CommandText = "delete from Person where EnterCode=@EnterCode and EmpId=@EmpId";
                    break;
                default:
                    return;
            }

            cmd.Parameters.Add(new SQLiteParameter("@EnterCode", person.EnterCode));
            cmd.Parameters.Add(new SQLiteParameter("@EmpId", person.EmpId));
            if (op != "d")
            {
                cmd.Parameters.Add(new SQLiteParameter("@Name", person.Name));
                cmd.Parameters.Add(new SQLiteParameter("@Sex", person.Sex));
                cmd.Parameters.Add(new SQLiteParameter("@Mobile", person.Mobile));
                cmd.Parameters.Add(new SQLiteParameter("@Sequence", person.Sequence));
                cmd.Parameters.Add(new SQLiteParameter("@IsExpert", person.IsExpert));
            }
            commands.Add(cmd);
        }

        /// <summary>
        /// Missing keys become empty text, so the readers' GetString never meets a NULL. "mobile"
        /// may hold several numbers separated by '|'; the first is the mobile. A "sex" that is not
        /// a number throws, and the caller skips the line.
        /// </summary>
        private static Person GeneratePersonInfo(JObject jo)
        {
            Person person = new Person();
            person.EnterCode = GetValue(jo, "enter_code");
            person.EmpId = GetValue(jo, "empid");
            person.Name = GetValue(jo, "name");
            person.Mobile = GetValue(jo, "mobile").Split('|')[0];
            person.Sequence = GetValue(jo, "empseq");
            person.IsExpert = GetValue(jo, "isexpert");
            if (jo["sex"] != null)
                person.Sex = int.Parse(jo["sex"].ToString());
            return person;
        }

        private static string GetValue(JObject jo, string key)
        {
            return jo[key] != null ? jo[key].ToString() : string.Empty;
        }
    }
}
