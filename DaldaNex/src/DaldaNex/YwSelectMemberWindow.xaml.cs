/*
 * Hosts the member picker control and acts on its OnMembersSelected event according to
 * Operate_Type. An invite hands the chosen contacts straight back, a business dispatch sends one
 * request for the first chosen ID, and any other type sends one question operation per question.
 * Each result goes out through the matching event, and then the window closes itself. isDone tells
 * the Closed handler whether a selection was completed, so OnCancleDone fires only when the window
 * is closed without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// 选人窗口：交接取单/转单由 YwSelectMember 自己提交；分派、转派、传阅的问题，邀请的成员，
    /// 转派的商机在这里提交并通过事件交回调用方
    /// </summary>
    public partial class YwSelectMemberWindow : Window
    {
        public List<MessageCenterRecord> QuestionList { get; set; }
        public List<string> QuestionIds { get; set; }
        public BusinessInfo Business { get; set; }

        public event OnYwQuestionOpDoneHandle OnYwQuestionOpDone;
        public event OnBusinessOpDoneHandle OnBusinessOpDone;
        public event OnInviteMembersOpDoneHandle OnInviteMembersOpDone;
        public event Action OnCancleDone;

        /// <summary>
        /// 与窗口内选人控件的 OperateType 是同一个值
        /// </summary>
        public YwOperationType Operate_Type
        {
            get { return selectMember.OperateType; }
            set { selectMember.OperateType = value; }
        }

        /// <summary>
        /// Set just before the window closes itself after a selection; stays false when the user
        /// closes it any other way.
        /// </summary>
        private bool isDone;

        public YwSelectMemberWindow()
        {
            InitializeComponent();
            selectMember.OnMembersSelected += OnMembersSelected;
            this.Closed += (s, e) =>
            {
                if (!isDone && OnCancleDone != null)
                {
                    OnCancleDone();
                }
            };
        }

        private void OnMembersSelected(List<ContactData> contacts, bool isDepartment)
        {
            // Departments are identified by ID and persons by mobile: department D1 and a person
            // with mobile M give [D1, M].
            List<string> ids = contacts.Select(c => c.Type == ContactData.ContactType.Department ? c.ID : c.Mobile).ToList();
            switch (Operate_Type)
            {
                case YwOperationType.InviteMember:
                    if (OnInviteMembersOpDone != null)
                    {
                        // An invite sends no request; the contacts are only turned into
                        // QuestionMember entries.
                        OnInviteMembersOpDone(contacts.Select(c => new QuestionMember() { Mobile = c.Mobile, Name = c.Name, DeptName = c.Dept_name }).ToList());
                    }
                    break;
                case YwOperationType.BusDispathe:
                    {
                        // Only the first chosen ID is used as the manager's phone; with nothing
                        // chosen it is null.
                        BusinessOpArgs args = new BusinessOpArgs() { BusinessNo = Business.BusinessNo, BusinessManagerPhone = ids.FirstOrDefault(), BusinessBaseType = Business.BusinessBaseType, Reason = "" };
                        BusinessOpResult result = HttpRequestBusiness.Call.DispatheToBusinessManager(args);
                        if (OnBusinessOpDone != null)
                        {
                            OnBusinessOpDone(Business, result);
                        }
                        break;
                    }
                default:
                    {
                        // One request per question; each result goes back to the caller on its own.
                        List<MessageCenterRecord> questions = QuestionList ?? (QuestionIds ?? new List<string>()).Select(id => new MessageCenterRecord() { QuestionId = id }).ToList();
                        foreach (MessageCenterRecord question in questions)
                        {
                            // For records built from QuestionIds, QuestionCreator gets whatever
                            // QuestionCname a new record holds.
                            QuestionOperationArgs args = new QuestionOperationArgs()
                            {
                                QuestionId = question.QuestionId,
                                QuestionOperateType = GlobalFunction.GetOperateType(Operate_Type),
                                QuestionDispather = ConfigManager.CurrentUserName,
                                QuestionCreator = question.QuestionCname,
                                QuestionToIds = ids,
                                IsDepartment = isDepartment
                            };
                            YwQuestionOpResult result = HttpWebQuestionOperation.Call.CommitQuestionOperation(args);
                            if (OnYwQuestionOpDone != null)
                            {
                                OnYwQuestionOpDone(question, result, ids, isDepartment);
                            }
                        }
                        break;
                    }
            }
            isDone = true;
            this.Close();
        }
    }
}
