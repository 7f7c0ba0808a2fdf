/*
 * Checks the receive path end to end. Two real XMPP clients log in, one sends chat messages to the
 * other, and a MyMessageHandler is wired up by hand. The test then watches the notices it raises,
 * the force-update event and the feedback acknowledgements sent back. A second test calls
 * OnReciveMessage directly to check how it filters messages already stored in the records. A third
 * reaches a private static parser through reflection to read an invitation-audit notice.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DaldaNex.Tests
{
    /// <summary>
    /// The receive path: Global.XMPPClient raises OnReceiveMessageEvent, MyMessageHandler drops repeated ids,
    /// queues the rest and routes each through ChatMessageCallback by its kind.
    /// </summary>
    public class ReceivePipelineTests
    {
        [Fact]
        public async Task Messages_are_acknowledged_routed_by_kind_and_a_repeated_id_is_dropped()
        {
            // The receiver, bob, is set up and logged in on the shared Global.XMPPClient. The
            // sender uses a client of its own.
            XmppTests.PointAtProsody("bob");
            // The database must be ready before messages arrive, because receiving checks the
            // message records.
            Assert.True(await Global.SQLiteClient.InitDB());
            Assert.Equal(0, XmppTests.Login("bob", "secret", Global.XMPPClient).status);
            var alice = XmppTests.Login("alice", "secret").client;
            var acks = new ConcurrentQueue<string>();
            // Only feedback messages are kept, by their id, so the queue shows which received ids
            // bob acknowledged.
            alice.OnReceiveMessageEvent += (s, e) => { if (e.message.StartsWith("m1_feedback_msg")) acks.Enqueue(e.id); };

            // What Init does, less its WPF clean-up timer: subscribe, then run the monitor.
            var handler = new MyMessageHandler();
            // OnReceiveMessage is non-public, so it is bound to this handler instance through
            // reflection.
            var onReceive = (XMPPClinet.OnReceiveMessageEventHandler)Delegate.CreateDelegate(typeof(XMPPClinet.OnReceiveMessageEventHandler), handler,
                typeof(MyMessageHandler).GetMethod("OnReceiveMessage", BindingFlags.NonPublic | BindingFlags.Instance));
            Global.XMPPClient.OnReceiveMessageEvent += onReceive;
            // Started on a pool thread so the test can go on sending while the monitor runs.
            _ = Task.Run(() => handler.StartMonitor());
            var notices = new ConcurrentQueue<string>();
            var updated = new TaskCompletionSource<EventArgs>();
            // Each notice is recorded as Type:Description so the test can compare them as plain
            // strings.
            handler.MessageNotifyEvent += (s, q) => notices.Enqueue(q.Type + ":" + q.Description);
            handler.ForceUpdateEvent += (s, a) => updated.TrySetResult(a);

            // q1 is sent twice below to give a repeated id. up carries the force-update message.
            string q1 = Guid.NewGuid().ToString("N"), up = Guid.NewGuid().ToString("N");
            alice.SendMessage(XmppTests.Chat("bob@localhost", q1, "m1_extend_msg@@@cymera-quadatec@@@v1.0|||type=1005|||subtype=1|||msg=question raised"));
            alice.SendMessage(XmppTests.Chat("bob@localhost", q1, "m1_extend_msg@@@cymera-quadatec@@@v1.0|||type=1005|||subtype=1|||msg=question raised"));
            alice.SendMessage(XmppTests.Chat("bob@localhost", up, "m1_extend_msg@@@cymera-quadatec@@@v1.0|||type=1004|||subtype=3|||optype=upgrade"));

            // Waits up to 10 seconds for the force-update event.
            Assert.True(updated.Task.Wait(10000), "the force-update message was not routed");
            Assert.NotNull(updated.Task.Result);
            // Only one notice arrives for the two q1 messages, so the repeat was dropped. The type
            // 1005, subtype 1 text is routed as QuestionUpgrade.
            Assert.Equal(new[] { "QuestionUpgrade:question raised" }, notices.ToArray());
            // Polls for up to 50 × 100 ms, 5 seconds, until two acknowledgements are in.
            for (int i = 0; i < 50 && acks.Count < 2; i++)
                Thread.Sleep(100);
            // Exactly one acknowledgement per distinct id is expected, in send order.
            Assert.Equal(new[] { q1, up }, acks.ToArray());

            // Global.XMPPClient is shared, so the handler is removed before other tests use it.
            Global.XMPPClient.OnReceiveMessageEvent -= onReceive;
            Global.XMPPClient.Close();
            alice.Close();
        }

        [Fact]
        public async Task A_message_already_in_the_records_is_dropped_unless_it_is_the_users_own_room_message()
        {
            XmppTests.PointAtProsody("bob");
            Assert.True(await Global.SQLiteClient.InitDB());
            // A random room name keeps this record apart from rooms stored by other runs.
            string room = "r" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@conference.localhost";
            await Global.SQLiteClient.AddMessageRecord(room, new MessageData { ID = "m1", MessageContent = "stored" });
            var raised = new ConcurrentQueue<string>();
            XMPPClinet.OnReceiveMessageEventHandler seen = (s, e) => raised.Enqueue(e.id);
            Global.XMPPClient.OnReceiveMessageEvent += seen;

            // The part after the slash names the sender within the room, alice_pc9 here and
            // bob_pc1 below.
            var fromOther = new XMPPClinet.MessageEventArgs { account = room + "/alice_pc9", id = "m1", message = "again", isChatroom = true };
            var fromSelf = new XMPPClinet.MessageEventArgs { account = room + "/bob_pc1", id = "m1", message = "again", isChatroom = true };
            var fresh = new XMPPClinet.MessageEventArgs { account = room + "/alice_pc9", id = "m2", message = "new", isChatroom = true };
            // m1 is already stored and comes from another member, so it is dropped and no event is
            // raised.
            Assert.False(await Global.XMPPClient.OnReciveMessage(fromOther));
            // The same stored id from the user's own room resource still gets through.
            Assert.True(await Global.XMPPClient.OnReciveMessage(fromSelf));
            Assert.True(await Global.XMPPClient.OnReciveMessage(fresh));

            Global.XMPPClient.OnReceiveMessageEvent -= seen;
            // Only the self message and the new one reached subscribers.
            Assert.Equal(new[] { "m1", "m2" }, raised.ToArray());
        }

        [Fact]
        public void The_invitation_audit_notice_gives_the_managers_name_and_phone()
        {
            // CheckInviteAuditMessage reads the notice's segments before it opens the audit window.
            var msg = "m1_extend_msg@@@cymera-quadatec@@@v1.0|||type=1006|||subtype=4|||audit_id=a1|||circle_name=Plant"
                + "|||project_manager_name=Li Lei|||project_manager_phone=13900000002|||invite_name=Han|||invite_phone=13900000003";
            // A private static method, reached through reflection.
            var read = typeof(MyMessageHandler).GetMethod("ReadInviteAuditInfo", BindingFlags.NonPublic | BindingFlags.Static);
            // The split segments are wrapped in an object array so Invoke passes the string array
            // as the one argument.
            var info = (DataModel.InviteAuditInfo)read.Invoke(null, new object[] { msg.Split(new[] { "|||" }, StringSplitOptions.None) });
            // project_manager_name fills ProjectManagerName and project_manager_phone fills
            // ProjectManager.
            Assert.Equal(("Li Lei", "13900000002"), (info.ProjectManagerName, info.ProjectManager));
        }
    }
}
