/*
 * Declares the callbacks for business chat messages, group membership changes and business system
 * messages and notifications. It also declares two enums that classify to-do lists.
 */
using System.Collections.Generic;
using log4net;
using System.Windows;
using System.Timers;
using DaldaNex.BaseClass;
using DaldaNex.ViewModels;
using static DaldaNex.XMPPClinet;
using Newtonsoft.Json;
namespace DaldaNex.DataModel
{
    /// <summary>
    /// Carries two account strings with the message data and its event arguments.
    /// </summary>
    public delegate void OnReciveBusinessChatMsgHandle(string account, string saveccount, MessageData msgdata, MessageEventArgs e);
    public delegate void OnBusinessAddMemberMessageHandle(string groupAccount, string operateType, List<string> changedMembers);

    public delegate void OnReciveBusinessSystemMessageHandle(BusinessInfo business, MessageData msgdata, string op);

    /// <summary>公告系统消息动作</summary>
    public delegate void OnBusinessSystemNotify(BusinessInfo business);

    /// <summary>
    /// 待办列表类型
    /// </summary>
    public enum BusinessListType
    {
        /// <summary>
        /// 未完成事项
        /// </summary>
        UnFinished = 2,
        /// <summary>
        /// 已完成事项
        /// </summary>
        Finished = 1,
    }
    /// <summary>
    /// Unlike BusinessListType, which starts at 1, this numbering starts at zero, so the default
    /// value is AwaitHandle.
    /// </summary>
    public enum ExpBusinessListType
    {
        /// <summary>
        /// 待处理
        /// </summary>
        AwaitHandle = 0,
        /// <summary>
        /// 已处理
        /// </summary>
        Handled = 1,
    }
}
