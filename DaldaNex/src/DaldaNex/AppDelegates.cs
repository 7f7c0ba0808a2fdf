/*
 * Declares the callback shapes that dialogs, chat-room tools and the question and business
 * workflows are handed, so that the caller is called back with the outcome. The question and
 * short-process callbacks end in optional parameters with defaults, which an invoker may leave
 * out.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using log4net;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;

namespace DaldaNex
{
    /// <summary>
    /// 测试的对话框
    /// </summary>
    public delegate void OnInputBoxDoneHandle(MessageBoxResult op_btn, String content);
    /// <summary>
    /// Same shape as the input-box callback, with a second-level string and a solve-type string
    /// added.
    /// </summary>
    public delegate void OnTWInputBoxDoneHandle(MessageBoxResult op_btn, String content, String seconddlevel, string solvetype);
    /// <summary>
    /// Delivers all the invited members at once as one list.
    /// </summary>
    public delegate void OnInviteMembersOpDoneHandle(List<QuestionMember> list);
    public delegate void OnSendScreenImg(string img_path);
    public delegate void OnCreateChatRoom(string root_id, string room_name);
    /// <summary>
    /// 前台任务操作
    /// </summary>
    public delegate void OnYwClickAvater(MessageData data);
    #region 长流程相关代理
    /// <summary>
    /// 长流程相关代理
    /// </summary>
    public delegate void OnYwQuestionOpDoneHandle(MessageCenterRecord question, YwQuestionOpResult result, List<string> des = null, bool is_depart = false, bool iscircle = false);
    #endregion
    #region 短流程事件
    /// <summary>
    /// 短流程代理
    /// </summary>
    public delegate void OnShortProcessOpDoneHandle(MessageCenterRecord question, YwHttpRequestResult result, List<string> des = null, bool is_depart = false);
    #endregion

    #region 经济平台流程相关代理
    /// <summary>
    /// 业务流程相关代理
    /// </summary>
    public delegate void OnBusinessOpDoneHandle(BusinessInfo question, BusinessOpResult result);
    #endregion
}
