/*
 * Checks the SQLite data layer on real files under a fresh resource directory. Open resets the
 * address book, then Reopen builds a new MySQLiteClient and runs InitDB, as a login does. Each
 * test writes through the client and reads back through it, and Column opens a named .db3 file
 * directly to inspect the raw tables. The tests pin down how repeated IDs are handled,
 * time-ordered updates that reject older changes, separate stores for chat and question messages,
 * and data that a new client on the same files can still read.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using Xunit;

namespace DaldaNex.Tests
{
    public class DataLayerTests
    {
        const string Room = "r1@conference.test";

        // The databases as Login opens them after the login reply: address book first, then InitDB.
        static async Task<MySQLiteClient> Open()
        {
            TestEnv.NewResourceDir();
            AddressbookManager.Call.UnInitAddressbook();
            AddressbookManager.Call.InitAddressbook();
            return await Reopen();
        }

        // The next session: a new client on the same files.
        static async Task<MySQLiteClient> Reopen()
        {
            // Global.SQLiteClient is replaced as well, so code that reads the global sees the new
            // session's client.
            Global.SQLiteClient = new MySQLiteClient();
            Assert.True(await Global.SQLiteClient.InitDB());
            return Global.SQLiteClient;
        }

        /// <summary>
        /// Builds an incoming, received text from Li for question q1, so tests vary only the ID,
        /// text, time and sender.
        /// </summary>
        static MessageData Msg(string id, string text, string time, string sender = "13800000002", string name = "Li")
        {
            return new MessageData
            {
                ID = id, MessageContent = text, SenderTime = time, SendAccount = Room, MemberAccount = sender,
                SenderName = name, Direction = MessageData.SendDirection.Incoming, Status = MessageData.SendStatus.HasReceived,
                MessageType = MessageData.ClientMessageType.NormalText, EnterCode = Global.YwEnterCode, QuestionId = "q1"
            };
        }

        // First column of sql run on the database file whose own name (after a '/' or '\') is name.
        static List<string> Column(string name, string sql)
        {
            // Single throws if no file, or more than one file, under the resource tree has this
            // name. Backslashes are turned into slashes so the '/' match also works on Windows
            // paths.
            string file = Directory.GetFiles(Global.ResourceDir, "*.db3", SearchOption.AllDirectories)
                .Single(f => f.Replace('\\', '/').EndsWith("/" + name));
            using (var conn = new SQLiteConnection("Data Source=" + file))
            {
                conn.Open();
                // Every first-column value is read with GetString, so the sql must select a text
                // column.
                var reader = new SQLiteCommand(sql, conn).ExecuteReader();
                var list = new List<string>();
                while (reader.Read()) list.Add(reader.GetString(0));
                return list;
            }
        }

        [Fact]
        public async Task New_files_have_the_tables_their_readers_read()
        {
            var c = await Open();
            // The readers run before the files are listed, so the check sees the files as a fresh
            // session with these calls leaves them.
            await c.GetMessageCount(Room);
            await c.YwGetMessageCount(Room);
            c.YwGetMessageCenterRecord("q0");
            await c.QueryHistoryMessageCenterRecords(new List<string> { Room });

            // Maps each database file name to tables it must contain; Contains still allows other
            // tables.
            var expected = new Dictionary<string, string[]>
            {
                ["avater.db3"] = new[] { "AvaterInfo", "AvaterTimeStampInfo" },
                ["YwQuestionDetail2.db3"] = new[] { "YwQuestionDetail", "YwQuestionAttachments" },
                ["ExpertmessageCenter.db3"] = new[] { "MessageCenterRecord" },
                ["ChatroomClickedRecord.db3"] = new[] { "ChatroomClickedRecord" },
                ["ChatMessageLoadFlag.db3"] = new[] { "ChatMessageLoadFlag" },
                ["chatroom.db3"] = new[] { "ChatroomInfo" },
                ["roomAdmin.db3"] = new[] { "chatroomAdmin" },
                ["circle.db3"] = new[] { "RequirementCircleUnRead", "ProjectCircleUnRead" },
                ["business.db3"] = new[] { "BusinessUnRead" },
                ["yw_messageCenter.db3"] = new[] { "MessageCenterRecord" },
                ["history_messageCenter.db3"] = new[] { "MessageCenterRecord" },
                [Room + ".db3"] = new[] { "MessageRecord" },
                ["yw" + Room + ".db3"] = new[] { "MessageRecord" },
                [Global.YwEnterCode + ".db3"] = new[] { "Department", "Person", "VirtualGroup", "PersonDepartment", "PersonVirtualGroup" },
            };
            // sqlite_master lists the tables of one file, and the query runs once for each
            // expected file.
            foreach (var file in expected)
                Assert.All(file.Value, t => Assert.Contains(t, Column(file.Key, "select name from sqlite_master where type='table'")));
        }

        [Fact]
        public async Task Chat_messages_are_stored_once_and_read_back_oldest_first()
        {
            var c = await Open();
            await c.AddMessageRecord(Room, Msg("m2", "second", "2024-01-02 10:00:00"));
            await c.AddMessageRecord(Room, Msg("m1", "first", "2024-01-01 10:00:00"));
            // A second m1 with different text and a later time must neither add a row nor replace
            // the first.
            await c.AddMessageRecord(Room, Msg("m1", "repeated id", "2024-01-03 10:00:00"));

            Assert.Equal(2, await c.GetMessageCount(Room));
            // as MessageHelper loads a conversation
            var list = await c.GetMessageRecord(Room, -1, 30);
            Assert.Equal(new[] { "first", "second" }, list.Select(m => m.MessageContent));
            var m1 = list[0];
            Assert.Equal(("m1", "Li", "13800000002", Room), (m1.ID, m1.SenderName, m1.MemberAccount, m1.SendAccount));
            Assert.Equal(MessageData.SendDirection.Incoming, m1.Direction);
            Assert.Equal(MessageData.SendStatus.HasReceived, m1.Status);
            Assert.Equal(MessageData.ClientMessageType.NormalText, m1.MessageType);
            // With 1 in place of -1, only one of the two rows is returned.
            Assert.Single(await c.GetMessageRecord(Room, 1, 30));
        }

        [Fact]
        public async Task Question_messages_keep_their_question_and_show_a_bare_number_as_department_and_name()
        {
            var c = await Open();
            Global.LoadPercent = 5;
            string e = Global.YwEnterCode;
            // Adds Sales and Wang (mobile 13800000003) so that a sender shown by bare number can
            // be resolved.
            Assert.True(await AddressbookManager.Call.NewUpdateCompanyContact(
                "{\"type\":1,\"op\":\"a\",\"enter_code\":\"" + e + "\",\"deptid\":\"d1\",\"deptname\":\"Sales\",\"deptseq\":\"1\",\"parentid\":\"0\",\"upperdeptids\":\"0\"}\n" +
                "{\"type\":2,\"op\":\"a\",\"enter_code\":\"" + e + "\",\"empid\":\"e2\",\"name\":\"Wang\",\"sex\":1,\"mobile\":\"13800000003\",\"empseq\":\"1\",\"isexpert\":\"N\"}\n" +
                "{\"type\":4,\"op\":\"a\",\"enter_code\":\"" + e + "\",\"empid\":\"e2\",\"deptid\":\"d1\"}\n", "t1"));

            await c.YwAddMessageRecord(Room, Msg("y1", "hello", "2024-01-01 10:00:00"));
            // The sender name equals the sender number; the reader replaces it with
            // Department_Name from the address book.
            await c.YwAddMessageRecord(Room, Msg("y2", "from a number", "2024-01-01 11:00:00", "13800000003", "13800000003"));
            await c.YwAddMessageRecord(Room, Msg("y2", "repeated id", "2024-01-01 12:00:00"));
            // an empty system notice is not stored
            var notice = Msg("y3", "", "2024-01-01 13:00:00");
            notice.MessageType = MessageData.ClientMessageType.SystemNotify;
            Assert.False(await c.YwAddMessageRecord(Room, notice));

            Assert.Equal(2, await c.YwGetMessageCount(Room));
            var list = await c.YwGetMessageRecord(Room, -1, 50);
            // The repeated y2 is not stored again, so each ID appears once, in time order.
            Assert.Equal(new[] { "y1", "y2" }, list.Select(m => m.ID));
            Assert.All(list, m => Assert.Equal("q1", m.QuestionId));
            // Li comes back as sent, while 13800000003 becomes Sales_Wang from the department and
            // person added above.
            Assert.Equal(new[] { "Li", "Sales_Wang" }, list.Select(m => m.SenderName));
            // Question messages go to their own yw file, so the chat count for the same room stays
            // 0.
            Assert.Equal(0, await c.GetMessageCount(Room));
        }

        [Fact]
        public async Task Question_centre_record_takes_newer_states_and_marks_and_is_found_by_question()
        {
            var c = await Open();
            var rec = new MessageCenterRecord
            {
                Account = Room, AccountType = 1, Name = "Tax", LastMessage = "printer broken", CreateTime = "2024-01-01 10:00:00",
                QuestionId = "q1", QuestionState = 1, QuestionNo = "A12", QuestionCname = "Tax", QuestionOptime = "2024-01-01 10:00:00",
                Questionurgent = true
            };
            Assert.True(await c.YwAddMessageCenterRecord(rec));
            // Sets QuestionSid for q1, which is read back below as 13800000001.
            Assert.True(c.YwUpdateMessageCenterRecordSid("q1", "13800000001"));

            // A push carries only the room, the question and an optime.
            MessageCenterRecord Push(string optime) => new MessageCenterRecord { Account = Room, QuestionId = "q1", QuestionOptime = optime };
            // 01-02 09:00 is newer than the stored 01-01 10:00, so state 3 is taken. The next
            // push, dated 01-01 12:00, is older than that and is rejected.
            Assert.True(await c.YwUpdateMessageCenterRecordStatus(Push("2024-01-02 09:00:00"), 3));
            Assert.False(await c.YwUpdateMessageCenterRecordStatus(Push("2024-01-01 12:00:00"), 2));
            // 92 is newer again but leaves the state at 3. It sets QuestionHurry and moves the
            // optime to 10:00, as the assertions below show.
            Assert.True(await c.YwUpdateMessageCenterRecordStatus(Push("2024-01-02 10:00:00"), 92));
            Assert.True(c.YwMarkQuestion("q1", true));

            var got = c.YwGetMessageCenterRecord(Room, "q1");
            // LastMessage and QuestionNo from the insert survive the status pushes.
            Assert.Equal((3, "A12", "13800000001", "printer broken", "2024-01-02 10:00:00"),
                (got.QuestionState, got.QuestionNo, got.QuestionSid, got.LastMessage, got.QuestionOptime));
            Assert.True(got.Questionurgent && got.QuestionHurry && got.Questionmark && !got.Questionread);
            Assert.True(c.GetYwQuestionMark("q1"));
            // The record is found both by room and question and by question alone.
            Assert.Equal(Room, c.YwGetMessageCenterRecord("q1").Account);

            await c.YwDeleteMessageCenterRecord("q1");
            Assert.Null(c.YwGetMessageCenterRecord("q1"));
            // The overload that takes only a question ID returns false once the record is gone.
            Assert.False(c.YwUpdateMessageCenterRecordStatus("q1", 3));
        }

        [Fact]
        public async Task Conversation_centre_keeps_one_row_per_account_with_its_name()
        {
            var c = await Open();
            // as MessageHelper builds the record for a received message
            MessageCenterRecord Rec(string text) => new MessageCenterRecord
                { Account = Room, Name = "Team", LastMessage = text, CreateTime = "2024-01-01 10:00:00", AccountType = 1, UnReadCount = 1 };
            // Both updates use the same account, so the second one replaces the row instead of
            // adding one, as the single-row query below shows.
            Assert.True(await c.UpdateMessageCenterRecord(Rec("one"), true));
            Assert.True(await c.UpdateMessageCenterRecord(Rec("two"), true));
            Assert.True(await c.UpdateMessageCenterRecordName(Room, "Team B"));

            Assert.Equal("Team B", c.GetMessageCenterRecord(Room).Name);
            Assert.Single(Column("ExpertmessageCenter.db3", "select Account from MessageCenterRecord"));
            // CheckMessageCenterRecordComment is false for a record written this way.
            Assert.False(c.CheckMessageCenterRecordComment(Room));
            Assert.True(await c.RemoveMessageCenterRecord(Room));
            Assert.Null(c.GetMessageCenterRecord(Room));
        }

        [Fact]
        public async Task Chatroom_name_is_stored_renamed_by_newer_changes_only_and_removed()
        {
            var c = await Open();
            // an invited room, as the message handler stores it
            Assert.True(await c.AddChatroom(new ChatroomInfo { RoomJID = Room, RoomName = "Team", ModifyTime = "0" }));
            Assert.Equal("Team", await c.GetChatroomName(Room));

            Assert.True(await c.UpdateChatroom(Room, "Team B", "20240110"));
            // 20240105 is older than the stored 20240110, so this rename is refused. 20240120 is
            // newer, but a name that is itself a conference JID is refused as well.
            Assert.False(await c.UpdateChatroom(Room, "Older", "20240105"));
            Assert.False(await c.UpdateChatroom(Room, "x@conference.test", "20240120"));
            Assert.Equal("Team B", await c.GetChatroomName(Room));
            // a room not yet stored is added by a subject change
            Assert.True(await c.UpdateChatroom("r2@conference.test", "Other", "20240101"));
            Assert.Equal("Other", await c.GetChatroomName("r2@conference.test"));

            Assert.True(await c.RemoveChatroom(Room));
            // A removed room reads back as an empty name, not null.
            Assert.Equal("", await c.GetChatroomName(Room));
        }

        [Fact]
        public async Task Organisation_list_is_read_back_in_the_next_session_with_every_group_and_the_default()
        {
            var c = await Open();
            // Two groups, g1 and g2, each with one expert whose phone is 139 plus the group ID; g2
            // is the default.
            var orgs = new YwContactOrgList { defaultgrpid = "g2" };
            foreach (var g in new[] { "g1", "g2" })
                orgs.org_list.Add(new YwContactOrgListDetail { local_group = g, experts = { new Expert { PHONE_NO = "139" + g } } });
            Assert.True(await c.YwUpdateOrgList("13800000001", orgs));

            // The list is read through a new client on the same files, so it has to come from what
            // was written to disk.
            var got = (await Reopen()).YwGetOrgList("13800000001");
            Assert.Equal(new[] { "g1", "g2" }, got.org_list.Select(o => o.local_group));
            Assert.Equal("g2", got.defaultgrpid);
            Assert.Equal(new[] { "139g1" }, got.org_list[0].experts.Select(e => e.PHONE_NO));
        }

        [Fact]
        public async Task Question_detail_is_cached_once_with_its_attachments_in_order()
        {
            var c = await Open();
            var q = new YWQuestionDetail
            {
                question_id = "q1", account = "13800000002", state = "3", is_urgent = "Y", title = "Printer",
                content = "printer broken", question_busi_id = "Office", create_date = "2024-01-01", position = "HZ"
            };
            q.imgs.Add(new YwQuestionAttachment { value = "a.jpg", type = "jpg" });
            q.imgs.Add(new YwQuestionAttachment { value = "b.jpg", type = "jpg" });
            q.voices.Add(new YwQuestionAttachment { value = "v.amr", type = "amr" });
            Assert.True(await c.YwInsertQuestionDetail(q));
            q.content = "changed";
            // The second insert of q1 returns true but keeps the first content, as the read below
            // shows.
            Assert.True(await c.YwInsertQuestionDetail(q));

            var got = await c.YwGetQuestionDetail("q1");
            Assert.Equal(("13800000002", "3", "Y", "Printer", "printer broken", "Office", "2024-01-01", "HZ"),
                (got.account, got.state, got.is_urgent, got.title, got.content, got.question_busi_id, got.create_date, got.position));
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, got.imgs.Select(a => a.value));
            // An attachment added to voices with type amr reads back with type voice.
            Assert.Equal(("v.amr", "voice"), (got.voices.Single().value, got.voices[0].type));
            Assert.Empty(got.scanCodes);
            // An unknown question ID gives null rather than an empty detail.
            Assert.Null(await c.YwGetQuestionDetail("q2"));
        }
    }
}
