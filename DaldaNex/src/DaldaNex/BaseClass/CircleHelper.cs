/*
 * Plain data carriers with no behaviour of their own: per-work-order check rights, contract
 * payment results, and the argument bundles that callers fill before dispatching a question in a
 * circle, assigning a manager, creating or finishing a project, or returning a task. Only
 * FinishedProjectArgs initializes anything itself. Every other list or dictionary property stays
 * null until a caller assigns it, so readers must check for null before iterating.
 */
using System;
using System.Collections.Generic;
using DaldaNex.DataModel;
using Newtonsoft.Json.Linq;
using DaldaNex.Helper;
using System.Windows.Controls;

namespace DaldaNex.BaseClass
{
    /// <summary>
    /// CanWatch and HasQuoteTask are account-wide flags, while CheckRight holds one row per work
    /// order; CheckRight is null until assigned.
    /// </summary>
    public class QuoteRightInfo
    {
        /// <summary>
        /// 是否可以查看核实工单和可核实的工单列表
        /// </summary>
        public bool CanWatch { get; set; }

        /// <summary>
        /// 是否有核实和核实审批任务
        /// </summary>
        public bool HasQuoteTask { get; set; }

        /// <summary>
        /// 核实记录详情
        /// </summary>
        public List<QuoteCheckRight> CheckRight { get; set; }
    }

    /// <summary>
    /// Rights for a single work order, keyed by TaskId; TaskReciever keeps the spelling used
    /// elsewhere in the code.
    /// </summary>
    public class QuoteCheckRight
    {
        /// <summary>
        /// 工单id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 工单状态
        /// </summary>
        public string TaskStatus { get; set; }

        /// <summary>
        /// 工单当前办理人
        /// </summary>
        public string TaskReciever { get; set; }

        /// <summary>
        /// 是否能查看核实和审批核实记录
        /// </summary>
        public bool CanWatchCheckTrack { get; set; }

        /// <summary>
        /// 是否能进入核实界面编辑核实
        /// </summary>
        public bool CanEditCheck { get; set; }

        /// <summary>
        /// 是否财务账号（可看请款审核）
        /// </summary>
        public bool IsFinancialAccount { get; set; }
    }

    /// <summary>
    /// 合同的请款审核和收入确认
    /// </summary>
    public class ProjectPaymentResult
    {
        /// <summary>
        /// Either part of the result can be null, because nothing in this class creates them.
        /// </summary>
        public MarketAudit MarketAudit { get; set; }

        public InComeConfim IncomeConfirm { get; set; }
    }

    public class CommonArgs
    {

        /// <summary>
        /// IsTure keeps its spelling; what the flag, Desc and the two free parameters mean depends
        /// on whoever fills the object.
        /// </summary>
        public bool IsTure { get; set; }

        public string Desc { get; set; }

        public string Para1 { get; set; }

        public string Para2 { get; set; }
    }

    /// <summary>
    /// All fields are strings, including Classify and AssigeType, so any encoding of those values
    /// is up to the caller.
    /// </summary>
    public class CircleDispatheArgs
    {
        public string CircleId { get; set; }

        public string QuestionId { get; set; }

        public string QuestionOwnerId { get; set; }

        public string Classify { get; set; }

        public string AssigeType { get; set; }

        public string Reason { get; set; }
    }

    public class DispatheManagerArgs
    {
        /// <summary>
        /// 指派客户经理的电话
        /// </summary>
        public string ManagerPhone { get; set; }

        /// <summary>
        /// 指派客户经理的名字
        /// </summary>
        public string ManagerName { get; set; }

        /// <summary>
        /// 下发工单
        /// </summary>
        public string Reson { get; set; }

        /// <summary>
        /// 那个圈子
        /// </summary>
        public string CircleId { get; set; }

        /// <summary>
        /// 那个工单
        /// </summary>
        public string QuestionId { get; set; }

        /// <summary>
        /// 附件，现在指客服派给经理 的录音或截屏
        /// </summary>
        public string Files { get; set; }

        /// <summary>
        /// 1 为客户经理派发核实，2，客服派发录音或截图，3为客户经理派发工单
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///类型对应的文件值
        /// </summary>
        public Dictionary<string, string> DicFiles { get; set; }

        /// <summary>
        /// Null unless the caller sets it; no constructor creates it.
        /// </summary>
        public RequirmentCircleRecord RequirmentCircleRecord { get; set; }
    }

    public class CreateProjectArgs
    {
        public string ProjectName { get; set; }

        public string ProjectDescription { get; set; }

        public string ProjectTags { get; set; }
        public string CircleId { get; set; }

        public string QuestionId { get; set; }
        /// <summary>
        /// Holds text rather than a System.DateTime, so its format is whatever the caller writes.
        /// </summary>
        public string DateTime { get; set; }

        public string Reason { get; set; }

        public string SubType { get; set; }

        public Dictionary<string, string> LogoUrls { get; set; }

        /// <summary>
        /// Null until assigned, unlike EvaluateList in FinishedProjectArgs.
        /// </summary>
        public List<QuestionMember> ProjectMembers { get; set; }
    }

    public class FinishedProjectArgs
    {
        public FinishedProjectArgs()
        {
            // Starting with an empty list lets callers Add evaluations without a null check.
            EvaluateList = new List<TaskEvaluate>();
        }

        public string QuestionId { get; set; }

        public string BusinessNo { get; set; }

        public string ProjectCircleId { get; set; }

        /// <summary>
        /// A string rather than a bool, so the success flag carries whatever text the caller sets.
        /// </summary>
        public string IsSuccessed { get; set; }

        public string Reason { get; set; }

        public string OperateType { get; set; }

        public string Satisfication { get; set; }

        public string Comment { get; set; }

        public List<TaskEvaluate> EvaluateList { get; set; }
    }

    /// <summary>
    /// Identifies the task being returned and the phone numbers of the receiver and the manager.
    /// </summary>
    public class TaskReturnParas
    {
        public string TaskId { get; set; }

        public string ReciverPhone { get; set; }

        public string ManagerPhone { get; set; }
    }

    /// <summary>
    /// Id and display name pair for a task subtype.
    /// </summary>
    public class TaskSubtype
    {
        public string TypeId { get; set; }
        public string TypeName { get; set; }
    }
}
