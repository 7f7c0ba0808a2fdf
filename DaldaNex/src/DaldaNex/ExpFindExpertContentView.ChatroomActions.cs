/*
 * Runs chatroom actions for this page: it loads stored message history in batches, clears the open
 * conversation, sends an XMPP request to destroy a room, removes members through an HTTP call and
 * adds new members to the member list. CurrentAccount holds the JID of the open conversation, and
 * several handlers act only when their room JID equals it. Work that touches the page is queued on
 * the Dispatcher. Leaving, dismissing or removing oneself all end with the same cleanup order: the
 * SQLite message records, chatroom and message center entries go first, then the items view entry,
 * and ChatWithBody is called last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace DaldaNex
{
    public partial class ExpFindExpertContentView : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Fetches one batch of history for CurrentAccount from SQLite and inserts each record into
        /// the page, showing the wait spinner while the query runs.
        /// </summary>
        private async Task GetMessageRecord()
        {
            try
            {
                waitGrid.Visibility = Visibility.Visible;
                this.wait.Active();

                // The number of messages already in MessageList is passed with 30, so the request
                // changes as inserted messages make the list grow.
                var dataList = await Global.SQLiteClient.GetMessageRecord(CurrentAccount, MessageList.Count, 30);

                this.wait.Stop();
                waitGrid.Visibility = Visibility.Collapsed;

                if (dataList != null)
                {
                    int count = 0;
                    foreach (MessageData data in dataList)
                    {
                        // Each record takes the page's IsChatroom flag before it is inserted.
                        data.IsChatroom = IsChatroom;   //消息数据的IsChatroom属性

                        // count++ passes 0 for the first record, 1 for the second and so on,
                        // giving each record a running index in dataList order.
                        await this.InsertMessage(data, true, count++, false);   //历史消息的插入插入到最下边
                    }
                }
            }
            catch (Exception ee)
            {

            }
        }

        public async Task ClearMessage()
        {
            try
            {
                this.MessageList.Clear();
                // Once CurrentAccount is empty, room JIDs compared with it in the handlers below
                // no longer match the cleared conversation.
                this.CurrentAccount = string.Empty;
            }
            catch (Exception ee)
            {

            }
        }

        //解散群
        private async Task DismissChatroom()
        {
            try
            {
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                string uuid = GenerateUUid();

                // Builds an IQ set addressed to the open room, with a muc#owner query that holds a
                // destroy element naming the user's own bare JID and the reason "quit".
                IQ iq = new IQ(IqType.set);
                iq.Id = uuid;
                iq.From = new Jid(ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                iq.To = new Jid(CurrentAccount);
                iq.Query = new Element("query", "", "http://jabber.org/protocol/muc#owner");

                Element ele = new Element("destroy");
                ele.SetAttribute("jid", ConfigManager.CurrentUserName + "@" + Global.XMPPClient.IM_Server);
                Element eleReason = new Element("reason", "quit");
                ele.AddChild(eleReason);

                iq.Query.AddChild(ele);

                // BeginInvoke queues the send and does not wait for it, so the method returns
                // before the IQ goes out.
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    Global.XMPPClient.SendMessage(iq);
                }));
            }
            catch (Exception ee)
            {

            }
        }

        private async Task MessageCenterAction(string roomjid, int status)
        {
            try
            {
                // The body runs on the Dispatcher because it shows a message box and changes the
                // main page.
                Dispatcher.BeginInvoke(new ThreadStart(async () =>
                {
                    try
                    {
                        //退出群房间成功 -1表示的是退出聊天室，1是解散
                        if ((status == -1) || (status == 1 && roomjid == CurrentAccount))
                        {
                            if (status == 1)
                            {
                                if (roomjid == CurrentAccount)
                                {
                                    MyMessageBox.Show("退出群组失败。", "", "");
                                }
                            }


                            // Removes the stored records for roomjid before its entry in the items
                            // view.
                            await Global.SQLiteClient.ClearMessageRecord(roomjid);
                            await Global.SQLiteClient.RemoveChatroom(roomjid);
                            await Global.SQLiteClient.RemoveMessageCenterRecord(roomjid);

                            if (PagesHelper.ExpFindExpertItemsView != null)
                            {
                                await PagesHelper.ExpFindExpertItemsView.RemoveMessageRecord(roomjid);
                            }

                            Global.MainPage.ChatWithBody(null, false, "", false);
                        }
                    }
                    catch (Exception ee)
                    {

                    }
                }));
            }
            catch (Exception ee)
            {

            }
        }

        private async Task RemoveMemberAction(string roomjid, string account)
        {
            try
            {
                Task.Factory.StartNew(async () =>
                {
                    string unameToDismis = account;

                    // A bare account gets the IM server domain appended, so "u1" becomes "u1@"
                    // plus IM_Server.
                    if (unameToDismis.IndexOf("@") < 0)
                    {
                        unameToDismis = unameToDismis + "@" + Global.XMPPClient.IM_Server;
                    }
                    // Sends roomjid, the room the local cleanup below is for, even when another
                    // conversation is open by now.
                    await Global.HttpClient.RemoveMemberFromChatroom(roomjid, ConfigManager.CurrentUserName, unameToDismis);


                    // isQuiting is reset only after the HTTP removal call has returned.
                    isQuiting = false;
                    Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                    {
                        // This compares the original account, not the domain-qualified name, so a
                        // full JID passed for oneself does not take this branch.
                        if (account == ConfigManager.CurrentUserName) //被解散成员是自己
                        {
                            await Global.SQLiteClient.ClearMessageRecord(roomjid);
                            await Global.SQLiteClient.RemoveChatroom(roomjid);
                            await Global.SQLiteClient.RemoveMessageCenterRecord(roomjid);

                            if (PagesHelper.ExpFindExpertItemsView != null)
                            {
                                await PagesHelper.ExpFindExpertItemsView.RemoveMessageRecord(roomjid);
                            }


                            Global.MainPage.ChatWithBody(null, false, "", false);
                        }
                    }));
                });
            }
            catch (Exception ee)
            {
                Global.Log.Error("remove chatroom member failed,the reason is:" + ee.Message.ToString());
            }
        }

        private async Task Iq_requestOrAddInChatroom(List<string> list, string roomjid)
        {
            //将好友信息加入到成员列表控件前，需要查询出好友昵称

            try
            {
                // Members are added only when the list is for the open room.
                if (roomjid == CurrentAccount)
                {
                    foreach (var item in list)
                    {
                        ChatroomMemberInfo info = new ChatroomMemberInfo();
                        info.UserJID = item;
                        info.UserRole = "member";


                        string jid = item;
                        if (jid.IndexOf("@") >= 0)
                        {
                            // The nickname lookup uses the part before "@", so "u1@server" is
                            // looked up as "u1".
                            jid = jid.Substring(0, jid.IndexOf("@"));
                        }
                        info.Nick = await AddressbookManager.Call.QueryPersonsName(jid);

                        // Inserting at Count - 2 keeps the last two entries of Members at the end.
                        // With 5 entries, the new member goes to index 3. With fewer than two
                        // entries the index is negative and Insert throws.
                        Members.Insert(Members.Count - 2, info);
                    }

                }
            }
            catch (Exception ee)
            {

            }
        }


        /// <summary>
        /// Provides the event required by the INotifyPropertyChanged interface that the class
        /// declares.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
    }
}
