/*
 * Forwards a group chat send receipt to the circle projects view model, passing account as both of
 * its first two arguments, and returns that call's awaited result.
 */
using DaldaNex.ViewModels;
using System.Threading.Tasks;

namespace DaldaNex
{
    /// <summary>
    /// 项目圈群聊：把发送回执的状态写到正在显示的群聊消息上
    /// </summary>
    public class GroupChatControlBase
    {
        public static GroupChatControlBase Instance { get; } = new GroupChatControlBase();

        public async Task<bool> UpdateSendStatus(string account, MessageData msgdata, string sendTime = "")
        {
            return await CircleProjectsViewModel.instance.UpdateSendStatus(account, account, msgdata, sendTime);
        }
    }
}
