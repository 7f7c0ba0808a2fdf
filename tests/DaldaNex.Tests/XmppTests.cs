/*
 * Runs XMPPClinet against a local prosody server. PointAtProsody must come first: it resets the
 * resource folder and sets the server, port, conference domain and resource that Login passes to
 * Connect. Login turns the client's event-based login into a blocking call that yields the first
 * (status, error) pair. The tests cover a successful login, a rejected password against an
 * unreachable server, chat delivery between two accounts, and a room subject renaming the room
 * stored through Global.SQLiteClient.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using agsXMPP;
using agsXMPP.Xml.Dom;
using DaldaNex.Helper;
using Xunit;
using Msg = agsXMPP.protocol.client.Message;

namespace DaldaNex.Tests
{
    /// <summary>XMPPClinet against the prosody that .ci/run starts (localhost:4222, alice and bob, password "secret").</summary>
    public class XmppTests
    {
        /// <summary>
        /// The user name also becomes ConfigManager.CurrentUserName.
        /// </summary>
        internal static void PointAtProsody(string user = "alice")
        {
            TestEnv.NewResourceDir(user);
            ConfigManager.IMServer = "localhost";
            ConfigManager.IMPort = 4222;
            ConfigManager.ConferenceDomain = "conference.localhost";
            ConfigManager.ResourceKey = "pc1";
        }

        // Logs in as Login does (Init, XMPPLoginEvent, Connect) and gives the first (status, error) reported.
        internal static (XMPPClinet client, int status, bool error) Login(string account, string password, XMPPClinet client = null)
        {
            // Passing in an existing client lets a caller log it in again; otherwise a new one is
            // made.
            client = client ?? new XMPPClinet();
            // TrySetResult keeps only the first login event, so later reports cannot overwrite it.
            var result = new TaskCompletionSource<(int, bool)>();
            client.Init();
            client.XMPPLoginEvent += (s, status, error) => result.TrySetResult((status, error));
            client.Connect(account, password, ConfigManager.ResourceKey);
            // A ten-second limit turns a silent login into a failure that names the account.
            Assert.True(result.Task.Wait(10000), "no login event from " + account);
            return (client, result.Task.Result.Item1, result.Task.Result.Item2);
        }

        /// <summary>
        /// The x element in the oncon_devicetype namespace carries value "2", which the receiving
        /// test expects to read back as DeviceType.PC.
        /// </summary>
        internal static Msg Chat(string to, string id, string body)
        {
            // As MessageHelper.SendMessageData builds it.
            var msg = new Msg();
            msg.Id = id;
            msg.To = new Jid(to);
            msg.Body = body;
            msg.Type = agsXMPP.protocol.client.MessageType.chat;
            var ele = new Element("x", "", "jabber:x:oncon_devicetype");
            ele.SetAttribute("value", "2");
            msg.AddChild(ele);
            return msg;
        }

        [Fact]
        public void Login_reports_status_zero()
        {
            PointAtProsody();
            var ok = Login("alice", "secret");
            // Status 0 with no error flag is success; the client must also still report itself
            // connected.
            Assert.Equal((0, false), (ok.status, ok.error));
            Assert.True(ok.client.IsConnected);
            ok.client.Close();
        }

        [Fact]
        public void A_wrong_password_reports_status_one_with_error_and_no_server_without()
        {
            PointAtProsody();
            var bad = Login("bob", "wrong");
            Assert.Equal((1, true), (bad.status, bad.error));
            Assert.False(bad.client.IsConnected);

            // Binding and releasing a port gives one with nothing listening. The second login,
            // aimed there, must report status 1 without the error flag, unlike the wrong password,
            // which sets it.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            ConfigManager.IMPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var none = Login("bob", "secret");
            Assert.Equal((1, false), (none.status, none.error));
        }

        [Fact]
        public void A_chat_message_reaches_the_other_account_with_account_text_and_id()
        {
            PointAtProsody();
            var alice = Login("alice", "secret").client;
            var bob = Login("bob", "secret").client;
            // The handler is attached before alice sends, so bob's event cannot fire unobserved.
            var got = new TaskCompletionSource<XMPPClinet.MessageEventArgs>();
            bob.OnReceiveMessageEvent += (s, e) => got.TrySetResult(e);
            string id = Guid.NewGuid().ToString("N");

            alice.SendMessage(Chat("bob@localhost", id, "hello bob"));

            Assert.True(got.Task.Wait(10000), "bob got nothing");
            var m = got.Task.Result;
            // The sender and recipient arrive as bare account names, the id comes back unchanged,
            // and a chat is not flagged as a room.
            Assert.Equal(("alice", "bob", "hello bob", id, false, DeviceType.PC), (m.account, m.to, m.message, m.id, m.isChatroom, m.deviceType));
            alice.Close();
            bob.Close();
        }

        /// <summary>
        /// Polls up to 50 times, 100 ms apart (about 5 s), stopping once the stored name equals
        /// want. It returns the last value read, so a failed assert shows what was actually stored.
        /// </summary>
        static async Task<string> NameOnceSet(string room, string want)
        {
            string name = null;
            for (int i = 0; i < 50 && name != want; i++)
            {
                Thread.Sleep(100);
                name = await Global.SQLiteClient.GetChatroomName(room);
            }
            return name;
        }

        [Fact]
        public async Task A_room_subject_renames_the_stored_room()
        {
            PointAtProsody();
            // The database must be initialised before the room row can be added.
            Assert.True(await Global.SQLiteClient.InitDB());
            // A random eight-character room name keeps runs from meeting rooms left behind by
            // earlier ones.
            string room = "r" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@conference.localhost";
            // Stored as an invitation stores a room: its address as a placeholder name, time "0".
            await Global.SQLiteClient.AddChatroom(new ChatroomInfo { RoomJID = room, RoomName = room, ModifyTime = "0" });
            var alice = Login("alice", "secret").client;
            alice.RequestJoinChatroom(room, "alice@localhost");
            // The join ends with the room's (empty) subject.
            Assert.Equal("", await NameOnceSet(room, ""));

            // A groupchat message with only a subject element is what the client treats as a room
            // rename here.
            var subject = new Msg();
            subject.To = new Jid(room);
            subject.Type = agsXMPP.protocol.client.MessageType.groupchat;
            subject.AddChild(new Element("subject", "Team room"));
            alice.SendMessage(subject);

            // The stored name must change from the empty join-time subject to the new one.
            Assert.Equal("Team room", await NameOnceSet(room, "Team room"));
            alice.Close();
        }
    }
}
