using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using DaldaNex.DataModel;
using System.Windows;
using DaldaNex.BaseClass;
using agsXMPP.Xml.Dom;
using Newtonsoft.Json.Linq;

namespace DaldaNex.Database
{
    public class VirtualGroupHelper
    {
        public static void CreateVirtualGroupTable(SQLiteConnection conn)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(conn);
                // All columns except the key are text, so GroupSeq sorts as a string, e.g. "10"
                // before "9".
                command.CommandText = "Create Table IF NOT EXISTS VirtualGroup(ID INTEGER PRIMARY KEY AUTOINCREMENT,EnterCode varchar(256) NOT NULL,GroupId varchar(512),GroupName varchar(256),GroupSeq varchar(256),ParentId varchar(256),SubType varchar(256),UNIQUE(EnterCode,GroupId));";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed create surfaces only later, when
                // the table is used.
                Global.Log.Error("Create person table failed, cause=> " + e.Message);
            }
        }
        /// <summary>
        /// 处理虚拟群组数据
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="commands"></param>
        /// <param name="op"></param>
        public static void HandleVirtualGroupInfo(JObject jo, List<string> commands, string op)
        {
            // Builds SQL text for the caller to run later in a batch; nothing is executed here.
            string sql = string.Empty;

            VirtualGroup virtualGroup = GenerateVirtualGroupInfo(jo);

            switch (op)
            {
                case "a"://add

                    // Values are quoted by doubling single quotes. A null field is appended as an
                    // empty string, so it is stored as '' instead of NULL, unlike the
                    // parameterised path below.
                    sql = "replace into VirtualGroup (EnterCode,GroupId,GroupName,GroupSeq,ParentId,SubType) Values('"
                        + EscapeSql(virtualGroup.EnterCode) + "','"
                        + EscapeSql(virtualGroup.GroupId) + "','"
                        + EscapeSql(virtualGroup.GroupName) + "','"
                        + EscapeSql(virtualGroup.Sequence) + "','"
                        + EscapeSql(virtualGroup.ParentID) + "','"
                        + EscapeSql(virtualGroup.SubType) + "')";

                    break;

                case "m"://modify

                    sql = "update VirtualGroup set EnterCode='" + EscapeSql(virtualGroup.EnterCode) + "',GroupId='"
                        + EscapeSql(virtualGroup.GroupId) + "',GroupName='" + EscapeSql(virtualGroup.GroupName) + "',GroupSeq='"
                        + EscapeSql(virtualGroup.Sequence) + "',ParentId='" + EscapeSql(virtualGroup.ParentID) + "',SubType='" + EscapeSql(virtualGroup.SubType)
                        + "' where EnterCode='" + EscapeSql(virtualGroup.EnterCode) + "' and GroupId='" + EscapeSql(virtualGroup.GroupId) + "'";

                    break;

                case "d"://delete

                    sql = "delete from VirtualGroup where EnterCode='" + EscapeSql(virtualGroup.EnterCode) + "' and GroupId='" + EscapeSql(virtualGroup.GroupId) + "'";

                    break;
            }

            // An op other than "a", "m" or "d" leaves sql empty, so nothing is queued.
            if (!string.IsNullOrEmpty(sql))
                commands.Add(sql);
        }
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 处理虚拟群组数据
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="command"></param>
        /// <param name="op"></param>
        public static bool HandleVirtualGroupInfoToDB(JObject jo, SQLiteCommand command, string op)
        {
            bool bRet = true;

            VirtualGroup virtualGroup = GenerateVirtualGroupInfo(jo);

            switch (op)
            {
                case "a"://add

                    bRet = NewAddVirtualGroupToDB(command, virtualGroup);

                    break;

                case "m"://modify

                    bRet = UpdateVirtualGroupToDB(command, virtualGroup);

                    break;

                case "d"://delete

                    bRet = DeleteVirtualGroupFromDB(command, virtualGroup);

                    break;
            }
            // An unknown op falls through and reports success without touching the database.
            return bRet;
        }
        /// <summary>
        /// Missing JSON keys leave the matching property null. Values are taken with ToString, so
        /// numbers and strings both become text.
        /// </summary>
        private static VirtualGroup GenerateVirtualGroupInfo(JObject jo)
        {
            VirtualGroup virtualGroup = new VirtualGroup();

            if (jo["enter_code"] != null)
                virtualGroup.EnterCode = jo["enter_code"].ToString();

            // The key names "vgroudid" and "vgroudseq" must match the server payload exactly as
            // spelled.
            if (jo["vgroudid"] != null)
                virtualGroup.GroupId = jo["vgroudid"].ToString();

            if (jo["parentid"] != null)
                virtualGroup.ParentID = jo["parentid"].ToString();

            if (jo["name"] != null)
                virtualGroup.GroupName = jo["name"].ToString();

            if (jo["vgroudseq"] != null)
                virtualGroup.Sequence = jo["vgroudseq"].ToString();

            if (jo["sub_type"] != null)
                virtualGroup.SubType = jo["sub_type"].ToString();

            return virtualGroup;
        }
        /// <summary>
        /// 保存虚拟群组数据到数据库
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private static bool NewAddVirtualGroupToDB(SQLiteCommand cmd, VirtualGroup group)
        {
            if (null == cmd || null == group)
                return false;

            try
            {
                // "replace into" meets the table's UNIQUE(EnterCode,GroupId), so an add of an
                // existing group overwrites its row.
                cmd.CommandText = "replace into VirtualGroup (EnterCode,GroupId,GroupName,GroupSeq,ParentId,SubType) Values(@EnterCode,@GroupId,@GroupName,@GroupSeq,@ParentId,@SubType)";

                // Parameters are added to the caller's command without clearing it first, so a
                // reused command carries earlier bindings.
                cmd.Parameters.Add(new SQLiteParameter("@EnterCode", group.EnterCode));
                cmd.Parameters.Add(new SQLiteParameter("@GroupId", group.GroupId));
                cmd.Parameters.Add(new SQLiteParameter("@GroupName", group.GroupName));
                cmd.Parameters.Add(new SQLiteParameter("@GroupSeq", group.Sequence));
                cmd.Parameters.Add(new SQLiteParameter("@ParentId", group.ParentID));
                cmd.Parameters.Add(new SQLiteParameter("@SubType", group.SubType));

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("insert " + group.GroupName + " into VirtualGroup failed, the reason is:" + e.Message.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// 更新虚拟群组
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private static bool UpdateVirtualGroupToDB(SQLiteCommand cmd, VirtualGroup group)
        {
            if (null == cmd || null == group)
                return false;

            try
            {
                // The same @EnterCode and @GroupId values are used for both SET and WHERE, so this
                // rewrites the other columns of a row but can never move it to a new key.
                cmd.CommandText = "update VirtualGroup set EnterCode=@EnterCode,GroupId=@GroupId,GroupName=@GroupName,GroupSeq=@GroupSeq,ParentId=@ParentId,SubType=@SubType where EnterCode=@EnterCode and GroupId=@GroupId";

                cmd.Parameters.Add(new SQLiteParameter("@EnterCode", group.EnterCode));
                cmd.Parameters.Add(new SQLiteParameter("@GroupId", group.GroupId));
                cmd.Parameters.Add(new SQLiteParameter("@GroupName", group.GroupName));
                cmd.Parameters.Add(new SQLiteParameter("@GroupSeq", group.Sequence));
                cmd.Parameters.Add(new SQLiteParameter("@ParentId", group.ParentID));
                cmd.Parameters.Add(new SQLiteParameter("@SubType", group.SubType));

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("update group =" + group.GroupName + " failed, the reason is:" + e.Message.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// 删除虚拟群组数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private static bool DeleteVirtualGroupFromDB(SQLiteCommand cmd, VirtualGroup group)
        {
            if (null == cmd || null == group)
                return false;

            try
            {
                // The delete matches on EnterCode and GroupId only; other fields parsed from the
                // JSON are ignored.
                cmd.CommandText = "delete from VirtualGroup where EnterCode=@EnterCode and GroupId=@GroupId";
                cmd.Parameters.Add(new SQLiteParameter("@EnterCode", group.EnterCode));
                cmd.Parameters.Add(new SQLiteParameter("@GroupId", group.GroupId));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("delete VirtualGroup = " + group.GroupName + "failed, the reason is:" + e.Message.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// 静态方法，用于查询虚拟群组
        /// </summary>
        /// <param name="isProfession"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static VirtualGroup QueryVirtualGroup(bool isProfession,string groupId)
        {
            VirtualGroup group = new VirtualGroup();
            SQLiteConnection conn = null;
            try
            {
                conn = AddressbookManager.Call.GetConnection(Global.YwEnterCode);
                if (null == conn)
                {
                    return null;
                }

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {

                string sub_type = isProfession ? "1001" : "1002";

                // SubType is put straight into the SQL text rather than bound, which works here
                // only because it is always one of two fixed numeric literals chosen above.
                cmd.CommandText = "select * from VirtualGroup where GroupId=@GroupId and SubType=" + sub_type;
                cmd.Parameters.Add(new SQLiteParameter("@GroupId", groupId));
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {

                // Only the first matching row is read; if none matches, the caller gets an empty
                // VirtualGroup, not null. Null is returned only when no connection is available.
                if (reader.Read())
                {
                    group.PrimaryKey = reader.GetInt32(0);
                    // GetString throws on a NULL column, and the catch then returns a partly
                    // filled group, so a row written with a missing JSON field can yield a group
                    // with only some fields set.
                    group.EnterCode = reader.GetString(1);
                    group.GroupId = reader.GetString(2);
                    group.GroupName = reader.GetString(3);
                    group.Sequence = reader.GetString(4);
                    group.ParentID = reader.GetString(5);
                    group.SubType = reader.GetString(6);
                }
                }
                }
            }
            catch (Exception e)
            {
                Global.Log.Error("query virtual group failed,the reason is:" + e.Message.ToString());
            }
            // On any exception the same instance is still returned, so callers cannot tell a
            // failed query from a missing group.
            return group;
        }
    }
}
