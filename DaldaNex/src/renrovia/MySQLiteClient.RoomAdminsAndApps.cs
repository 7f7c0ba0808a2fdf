/*
 * Stores and reads chatroom roles and app catalog data in several SQLite databases. Per-room
 * member databases are cached in chatroomMemberSQL, keyed by room JID, and opened on first use
 * through InitSQL; the nickname, owner and admin-list methods share this lookup-or-open step.
 * IsAdmin instead reads a single shared chatroomAdmin table under the mutex2 lock, while the
 * app-class and app methods use the appClassSQL and appSQL connections, insert or update rows on
 * write and map rows back by column ordinal on read. Each method is marked async but contains no
 * await, so it runs synchronously and returns a completed task.
 */
#region imports

using System;
using System.Data.SQLite;
using System.IO;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using System.Threading.Tasks;


#endregion imports

namespace DaldaNex
{
    // The SQLite client manager.
    public partial class MySQLiteClient
    {
        /// <summary>
        /// Sets the nickname of one member in the room's CompanyContact table. Userjid is matched
        /// exactly as given, without the trimming and lowercasing that AddAdminList applies, and a
        /// JID with no matching row changes nothing.
        /// </summary>
        public async Task<bool> UpdateChatroomMember(String RoomJid, String Userjid, string nick)
        {
            SQLiteConnection conn = null;

            try
            {
                // A connection is cached only when InitSQL returns one, so a room whose database
                // failed to open is retried on the next call rather than remembered as missing.
                if (chatroomMemberSQL.ContainsKey(RoomJid))
                {
                    conn = chatroomMemberSQL[RoomJid] as SQLiteConnection;
                }
                else
                {
                    conn = InitSQL(ChatroomPath, RoomJid, SQLType.Chatroom);
                    if (conn != null)
                    {
                        chatroomMemberSQL.Add(RoomJid, conn);
                    }
                }
                // Null here means the room's database could not be opened, the only case in which
                // the method reports false.
                if (conn == null)
                {
                    return false;
                }
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = "update CompanyContact set Nick=@Nick where UserJID=@UserJID;";
                cmd.Parameters.Add(new SQLiteParameter("@Nick", nick));
                cmd.Parameters.Add(new SQLiteParameter("@UserJID", Userjid));
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("update room nikc failed,the reason is:" + e.Message.ToString());
            }
            // True is returned even when the update threw and the error was only logged, so true
            // means a connection was found, not that a row changed.
            return true;
        }

        /// <summary>
        /// Returns the owner of a room, taken as the first CompanyContact row whose Role is 1.
        /// </summary>
        public async Task<string> GetChatroomOwner(String RoomJid)
        {
            SQLiteConnection conn = null;
            // The empty string is the result for a missing connection, no owner row, or any
            // exception.
            String owner = "";
            SQLiteDataReader reader = null;
            try
            {
                if (chatroomMemberSQL.ContainsKey(RoomJid))
                {
                    conn = chatroomMemberSQL[RoomJid] as SQLiteConnection;
                }
                else
                {
                    conn = InitSQL(ChatroomPath, RoomJid, SQLType.Chatroom);
                    if (conn != null)
                    {
                        chatroomMemberSQL.Add(RoomJid, conn);
                    }
                }
                if (conn == null)
                {
                    return owner;
                }
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = "select * from CompanyContact where Role=1;";
                reader = cmd.ExecuteReader();
                // If several rows have Role 1, only the first one SQLite returns is used.
                if (reader.Read())
                {
                    // Reads column ordinal 1, the second column of the select * result; if this
                    // read throws, the catch logs it and the empty default is returned.
                    owner = reader.GetString(1);
                }              
            }
            catch (Exception e)
            {
                Global.Log.Error("get chatroom owner failed,the reason is:" + e.Message.ToString());
            }
            return owner;
        }

        /// <summary>
        /// Replaces the room's admin set: every current Role 2 member is demoted to 0, then the
        /// listed accounts are set to 2. Role 1 rows are left alone by the demotion, but a listed
        /// account that has Role 1 is set to 2 by the second update.
        /// </summary>
        public async Task AddAdminList(String roomjid, List<String> adminlist)
        {
            SQLiteConnection conn = null;

            try
            {
                if (chatroomMemberSQL.ContainsKey(roomjid))
                {
                    conn = chatroomMemberSQL[roomjid] as SQLiteConnection;
                }
                else
                {
                    conn = InitSQL(ChatroomPath, roomjid, SQLType.Chatroom);
                    if (conn != null)
                    {
                        chatroomMemberSQL.Add(roomjid, conn);
                    }
                }
                if (conn == null)
                {
                    return;
                }
                // Normalized copy of the input; a null adminlist leaves it empty, which ends up
                // clearing all admins.
                List<String> admins = new List<String>();
                if (adminlist != null)
                {
                    foreach (String account in adminlist)
                    {
                        // Only exactly empty strings are skipped; a whitespace-only entry such as
                        // "  " passes this check, trims to "" and is added. Example: [" Alice@X ",
                        // "", "bob"] gives ["alice@x", "bob"].
                        if (account == "")
                        {
                            continue;
                        }
                        // Stored UserJID values must already be trimmed lowercase to match, since
                        // the IN test compares them exactly.
                        admins.Add(account.Trim().ToLowerInvariant());
                    }
                }
                SQLiteCommand cmd1 = new SQLiteCommand(conn);
                // This demotion must run before the promotion below; the two updates are separate
                // statements, so if the second throws, the demotion stays and the error is only
                // logged.
                cmd1.CommandText = "update CompanyContact set Role=0 where Role=2;";
                cmd1.ExecuteNonQuery();

                SQLiteCommand cmd2 = new SQLiteCommand(conn);
                List<String> paramNames = new List<String>();
                // One named parameter per account keeps the values out of the SQL text; only the
                // generated names @UserJID0, @UserJID1 and so on are joined into it.
                for (int i = 0; i < admins.Count; i++)
                {
                    string paramName = "@UserJID" + i;
                    paramNames.Add(paramName);
                    cmd2.Parameters.Add(new SQLiteParameter(paramName, admins[i]));
                }
                // For two accounts the text becomes "update CompanyContact set Role=2 where
                // UserJID in (@UserJID0,@UserJID1);". With no accounts it is "in ()", which SQLite
                // accepts and which matches no row.
                cmd2.CommandText = "update CompanyContact set Role=2 where UserJID in (" + String.Join(",", paramNames) + ");";
                cmd2.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Global.Log.Error("add chatroom member failed,the reason is:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Checks admin status in the shared chatroomAdmin table, one row per RoomJID, not in the
        /// Role values that AddAdminList writes per room. False is returned for a missing
        /// connection, a room with no row, no match, or any exception.
        /// </summary>
        public async Task<bool> IsAdmin(string roomjid, string account)
        {
            bool ret = false;
            try
            {
                if (chatroomAdminSQL == null)
                {
                    return false;
                }
                 
                //此处有线程不安全问题，可能会导致线程假死，故增加同步锁
                lock (mutex2)
                {
                    // mutex2 serializes callers of this method on chatroomAdminSQL; the other
                    // methods in this file use their connections without taking any lock.
                    SQLiteCommand cmd = new SQLiteCommand(chatroomAdminSQL);
                    cmd.CommandText = "select * from chatroomAdmin where RoomJID=@RoomJID";
                    cmd.Parameters.Add(new SQLiteParameter("@RoomJID", roomjid));
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        // Column ordinal 2 holds the admin accounts as one semicolon-separated
                        // string.
                        String admins = reader.GetString(2);
                        // A trailing separator yields an empty last entry, e.g. "alice;bob;"
                        // splits into "alice", "bob" and "".
                        String[] admins_arr = admins.Split(';');
                        foreach (String admin in admins_arr)
                        {
                            // string.Equals is an ordinal, case-sensitive comparison, so "Bob"
                            // does not match "bob", and a null account matches nothing.
                            if (admin.Equals(account))
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here are neither logged nor rethrown; a failure looks the same as "not an
                // admin".
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Inserts an app class, or updates it when a row with the same ClassID exists. Any
        /// exception, including from a null info, is swallowed.
        /// </summary>
        public async Task AddClassApp(AppClassInfo info)
        {
            try
            {
                if (appClassSQL == null)
                {
                    return;
                }
                SQLiteCommand cmd = new SQLiteCommand(appClassSQL);
                cmd.CommandText = "select * from AppClass where ClassID=@ClassID";
                cmd.Parameters.Add(new SQLiteParameter("@ClassID", info.ClassId));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    SQLiteCommand oldcmd = new SQLiteCommand(appClassSQL);
                    // Only name, logo, level and code are refreshed; Priority and Image keep the
                    // values from the first insert.
                    oldcmd.CommandText = "update AppClass set ClassName=@ClassName,LogoUrl=@LogoUrl,Level=@Level,Code=@Code where ClassID=@ClassID; ";
                    oldcmd.Parameters.Add(new SQLiteParameter("@ClassName", info.ClassName));
                    oldcmd.Parameters.Add(new SQLiteParameter("@LogoUrl", info.LogoUrl));
                    oldcmd.Parameters.Add(new SQLiteParameter("@Level", info.Level));
                    oldcmd.Parameters.Add(new SQLiteParameter("@Code", info.Code));
                    oldcmd.Parameters.Add(new SQLiteParameter("@ClassID", info.ClassId));
                    oldcmd.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand newcmd = new SQLiteCommand(appClassSQL);
                    // A new row gets all seven fields, including Priority and Image.
                    newcmd.CommandText = "Insert into AppClass(ClassID,ClassName,LogoUrl,Level,Code,Priority,Image) Values(@ClassID,@ClassName,@LogoUrl,@Level,@Code,@Priority,@Image);";
                    newcmd.Parameters.Add(new SQLiteParameter("@ClassID", info.ClassId));
                    newcmd.Parameters.Add(new SQLiteParameter("@ClassName", info.ClassName));
                    newcmd.Parameters.Add(new SQLiteParameter("@LogoUrl", info.LogoUrl));
                    newcmd.Parameters.Add(new SQLiteParameter("@Level", info.Level));
                    newcmd.Parameters.Add(new SQLiteParameter("@Code", info.Code));
                    newcmd.Parameters.Add(new SQLiteParameter("@Priority", info.Priority));
                    newcmd.Parameters.Add(new SQLiteParameter("@Image", info.Image));
                    newcmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Reads every AppClass row into AppClassInfo objects, returning an empty list when the
        /// connection is missing.
        /// </summary>
        public async Task<List<AppClassInfo>> GetAppClass()
        {
            List<AppClassInfo> res = new List<AppClassInfo>();
            try
            {
                if (appClassSQL == null)
                {
                    return res;
                }
                SQLiteCommand cmd = new SQLiteCommand(appClassSQL);
                cmd.CommandText = "select * from AppClass;";
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Per-row catch: a row whose column cannot be read as a string is dropped and
                    // reading continues with the next row.
                    try
                    {
                        AppClassInfo info = new AppClassInfo();
                        // Ordinals start at 1, so column 0 is skipped; ordinals 1 to 7 must stay
                        // in the same order as the insert's column list for the fields to line up.
                        info.ClassId = reader.GetString(1);
                        info.ClassName = reader.GetString(2);
                        info.LogoUrl = reader.GetString(3);
                        info.Level = reader.GetString(4);
                        info.Code = reader.GetString(5);
                        info.Priority = reader.GetString(6);
                        info.Image = reader.GetString(7);
                        res.Add(info);
                    }
                    catch (System.Exception e)
                    {

                    }
                }
            }
            catch (System.Exception e)
            {

            }
            // After a failure outside the row loop, the rows collected so far are still returned.
            return res;
        }

        /// <summary>
        /// Inserts an app under the given type, or updates it when a row with the same AppID and
        /// type already exists. Exceptions are swallowed silently.
        /// </summary>
        public async Task AddApp(AppInfo info, int type)
        {
            try
            {
                if (appSQL == null)
                {
                    return;
                }
                SQLiteCommand cmd = new SQLiteCommand(appSQL);
                cmd.CommandText = "select * from App where AppID=@AppID and type=@type";
                cmd.Parameters.Add(new SQLiteParameter("@AppID", info.AppID));
                cmd.Parameters.Add(new SQLiteParameter("@type", type));
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    SQLiteCommand oldcmd = new SQLiteCommand(appSQL);
                    // The update filters on AppID alone, so it changes version and publish time on
                    // rows with that AppID under every type, not only the one looked up.
                    oldcmd.CommandText = "update App set AppVersion=@AppVersion,AppPublishTime=@AppPublishTime where AppID=@AppID; ";
                    oldcmd.Parameters.Add(new SQLiteParameter("@AppVersion", info.AppVersion));
                    oldcmd.Parameters.Add(new SQLiteParameter("@AppPublishTime", info.AppPublishTime));
                    oldcmd.Parameters.Add(new SQLiteParameter("@AppID", info.AppID));
                    oldcmd.ExecuteNonQuery();
                }
                else
                {
                    SQLiteCommand newcmd = new SQLiteCommand(appSQL);
                    // Thirty columns are written; type comes from the method argument, not from
                    // info. Named parameters make the order of the Add calls below irrelevant.
                    newcmd.CommandText = "Insert into App(AppID,AppName,AppType,AppVersion,AppLogo,AppPublishTime,AppAuthor,AppRemarks,AppDescUrl,AppInstallURL,AppLoadURL,AppPackge,Transact_Key,Enter_Code,Enter_Name,Param,CommParam,AppClass1Name,AppClass1Priority,AppClass1Code,AppClass2Name,AppClass2Priority,AppClass2Code,Priority,Image,AttrCode,AttrName,UpdateTime,InstallStatus,type) Values(@AppID,@AppName,@AppType,@AppVersion,@AppLogo,@AppPublishTime,@AppAuthor,@AppRemarks,@AppDescUrl,@AppInstallURL,@AppLoadURL,@AppPackge,@Transact_Key,@Enter_Code,@Enter_Name,@Param,@CommParam,@AppClass1Name,@AppClass1Priority,@AppClass1Code,@AppClass2Name,@AppClass2Priority,@AppClass2Code,@Priority,@Image,@AttrCode,@AttrName,@UpdateTime,@InstallStatus,@type)";
                    newcmd.Parameters.Add(new SQLiteParameter("@AppID", info.AppID));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppName", info.AppName));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppType", info.AppType));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppVersion", info.AppVersion));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppLogo", info.AppLogo));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppPublishTime", info.AppPublishTime));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppAuthor", info.AppAuthor));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppRemarks", info.AppRemarks));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppDescUrl", info.AppDescUrl));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppInstallURL", info.AppInstallURL));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppLoadURL", info.AppLoadURL));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppPackge", info.AppPackge));
                    newcmd.Parameters.Add(new SQLiteParameter("@Transact_Key", info.Transact_Key));
                    newcmd.Parameters.Add(new SQLiteParameter("@Enter_Code", info.Enter_Code));
                    newcmd.Parameters.Add(new SQLiteParameter("@Enter_Name", info.Enter_Name));
                    newcmd.Parameters.Add(new SQLiteParameter("@Param", info.Param));
                    newcmd.Parameters.Add(new SQLiteParameter("@CommParam", info.CommParam));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppClass1Name", info.AppClass1Name));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppClass1Priority", info.AppClass1Priority));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppClass1Code", info.AppClass1Code));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppClass2Name", info.AppClass2Name));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppClass2Priority", info.AppClass2Priority));
                    newcmd.Parameters.Add(new SQLiteParameter("@AppClass2Code", info.AppClass2Code));
                    newcmd.Parameters.Add(new SQLiteParameter("@Priority", info.Priority));
                    newcmd.Parameters.Add(new SQLiteParameter("@Image", info.Image));
                    newcmd.Parameters.Add(new SQLiteParameter("@AttrCode", info.AttrCode));
                    newcmd.Parameters.Add(new SQLiteParameter("@AttrName", info.AttrName));
                    newcmd.Parameters.Add(new SQLiteParameter("@UpdateTime", info.UpdateTime));
                    newcmd.Parameters.Add(new SQLiteParameter("@InstallStatus", info.InstallStatus));
                    newcmd.Parameters.Add(new SQLiteParameter("@type", type));
                    newcmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {

            }
        }

        /// <summary>
        /// Returns all apps stored with the given type, or an empty list if the connection is
        /// missing.
        /// </summary>
        public async Task<List<AppInfo>> GetAppList(int type)
        {
            List<AppInfo> res = new List<AppInfo>();
            try
            {
                if (appSQL == null)
                {
                    return res;
                }
                SQLiteCommand cmd = new SQLiteCommand(appSQL);
                cmd.CommandText = "select * from App where type=@type;";
                cmd.Parameters.Add(new SQLiteParameter("@type", type));
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        AppInfo info = new AppInfo();
                        // Ordinals 1 to 29 follow the insert's column order from AppID to
                        // InstallStatus; column 0 and the type column are not read.
                        info.AppID = reader.GetString(1);
                        info.AppName = reader.GetString(2);
                        info.AppType = reader.GetString(3);
                        info.AppVersion = reader.GetString(4);
                        info.AppLogo = reader.GetString(5);
                        info.AppPublishTime = reader.GetString(6);
                        info.AppAuthor = reader.GetString(7);
                        info.AppRemarks = reader.GetString(8);
                        info.AppDescUrl = reader.GetString(9);
                        info.AppInstallURL = reader.GetString(10);
                        info.AppLoadURL = reader.GetString(11);
                        info.AppPackge = reader.GetString(12);
                        info.Transact_Key = reader.GetString(13);
                        info.Enter_Code = reader.GetString(14);
                        info.Enter_Name = reader.GetString(15);
                        info.Param = reader.GetString(16);
                        info.CommParam = reader.GetString(17);
                        info.AppClass1Name = reader.GetString(18);
                        info.AppClass1Priority = reader.GetString(19);
                        info.AppClass1Code = reader.GetString(20);
                        info.AppClass2Name = reader.GetString(21);
                        info.AppClass2Priority = reader.GetString(22);
                        info.AppClass2Code = reader.GetString(23);
                        info.Priority = reader.GetString(24);
                        info.Image = reader.GetString(25);
                        info.AttrCode = reader.GetString(26);
                        info.AttrName = reader.GetString(27);
                        info.UpdateTime = reader.GetString(28);
                        // InstallStatus is the only field read as an integer; a row where it
                        // cannot be read that way is dropped by the per-row catch.
                        info.InstallStatus = reader.GetInt32(29);
                        res.Add(info);
                    }
                    catch (System.Exception e)
                    {
                    }
                }
            }
            catch (System.Exception e)
            {

            }
            // As in GetAppClass, an outer failure still returns the rows already mapped.
            return res;
        }

    }
}
