/*
 * Callback shapes for circle chat messages, membership changes, and project or requirement circle
 * system messages and notifications.
 */
using System.Collections.Generic;
using static DaldaNex.XMPPClinet;

namespace DaldaNex.DataModel
{
    public delegate void OnReciveCircleChatMsgHandle(string account, string saveccount, MessageData msgdata, MessageEventArgs e);
    public delegate void OnCircleAddMemberMessageHandle(string groupAccount, string operateType, List<string> changedMembers);

    /// <summary>
    /// Project and requirement circles each get one handler with the message and an op string, and
    /// one notify that takes only the record.
    /// </summary>
    public delegate void OnReciveProjectCircleSystemMessageHandle(ProjectCircleRecord rcrecord, MessageData msgdata, string op);
    public delegate void OnProjectCircleSystemNotify(ProjectCircleRecord e);

    public delegate void OnReciveRequirtmentCircleSystemMessageHandle(RequirmentCircleRecord rcrecord, MessageData msgdata, string op);
    public delegate void OnRequirtmentCircleSystemNotify(RequirmentCircleRecord e);
}
