/*
 * Static helpers shared across the program. They map question operations to the server's numeric
 * codes, refresh the online expert list, and copy the nickname. They also shake the main window on
 * the UI thread, encode text as UTF-8, and send an XMPP read receipt to a contact or room.
 */
using System;
using System.Text;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class GlobalFunction
    {
        /// <summary>
        /// 问题操作类型在服务端的编码（与工单广播的操作码相同）；不是问题操作的为空
        /// </summary>
        public static string GetOperateType(YwOperationType type)
        {
            switch (type)
            {
                // The codes skip "7", so no operation type maps to it; any type not listed returns
                // an empty string that callers can test for.
                case YwOperationType.QDispath: return "1";   //转派
                case YwOperationType.QMark: return "2";      //标记已处理
                case YwOperationType.QGet: return "3";       //取单
                case YwOperationType.QRelay: return "4";     //转单
                case YwOperationType.QUrge: return "5";      //催单
                case YwOperationType.QApply: return "6";     //办结
                case YwOperationType.QReopen: return "8";    //重开
                case YwOperationType.QAbandon: return "9";   //撤单
                case YwOperationType.QReturn: return "10";   //退单
                case YwOperationType.QRead: return "11";     //传阅
                case YwOperationType.QTakeOver: return "12"; //取单交接
                case YwOperationType.QHandOver: return "13"; //交接转单
                case YwOperationType.QGetBack: return "14";  //取回
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 刷新在线专家列表 Global.ExpertsOnline
        /// </summary>
        public static async void UpdateExpertsOnlineState()
        {
            // This is async void, so callers cannot await it or catch its errors;
            // Global.ExpertsOnline is replaced as a whole once the request finishes.
            Global.ExpertsOnline = await Global.HttpClient.GetYwOnlineUsers();
        }

        /// <summary>
        /// Global.NickName 取登录返回的昵称
        /// </summary>
        public static void GetCurrentNickname()
        {
            Global.NickName = ConfigManager.CurrentNickName;
        }

        /// <summary>
        /// 主窗口抖动，在界面线程上同步执行
        /// </summary>
        public static void ShakeWindow()
        {
            // Invoke blocks the calling thread until Vibration has run on the UI thread; called
            // from the UI thread, it runs directly.
            Global.MainWindow.Dispatcher.Invoke(new Action(() => Global.MainWindow.Vibration()));
        }

        public static byte[] Utf8Bytes(string text)
        {
            // Null text encodes as zero bytes instead of throwing.
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        /// <summary>
        /// 告知会话对方(或群)本人已读: 发送带已读标记 jabber:x:oncon_read 的消息, 收到方由此置 hasRead
        /// </summary>
        public static void ReportMessageReaded(string myAccount, string account, bool isChatroom)
        {
            if (string.IsNullOrEmpty(account))
            {
                return;
            }
            var msg = new agsXMPP.protocol.client.Message();
            msg.Id = Guid.NewGuid().ToString();
            msg.From = new agsXMPP.Jid(myAccount + "@" + Global.XMPPClient.IM_Server);
            // A bare account gets the IM server domain appended, so "alice" becomes "alice@" plus
            // IM_Server; an address that already contains "@", such as a room, is used as it is.
            msg.To = account.IndexOf("@") < 0 ? new agsXMPP.Jid(account + "@" + Global.XMPPClient.IM_Server) : new agsXMPP.Jid(account);
            // Group chat type for rooms so the room relays the receipt to its members; chat type
            // for one person.
            msg.Type = isChatroom ? agsXMPP.protocol.client.MessageType.groupchat : agsXMPP.protocol.client.MessageType.chat;
            var read = new agsXMPP.Xml.Dom.Element("x", "", "jabber:x:oncon_read");
            read.SetAttribute("value", "1");
            msg.AddChild(read);
            Global.XMPPClient.SendMessage(msg);
        }
    }
}
