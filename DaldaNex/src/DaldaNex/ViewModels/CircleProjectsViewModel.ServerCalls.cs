/*
 * Server calls behind the project-circle and business views: each method runs a blocking
 * HttpRequestProjectCircles or HttpRequestBusiness request on a background task, then queues the
 * result handling onto the view model's Dispatcher so that bound properties and message boxes are
 * touched on the UI thread. On success the methods update the selected item's status fields and
 * visibility flags; on failure they show a message box and change nothing. The awaited task
 * finishes once the UI callback is queued, not once it has run, so a caller awaiting FinishProject
 * or LoadProjectDetails cannot rely on the updated state yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldaNex.DataModel;
using System.Windows;

namespace DaldaNex.ViewModels
{
    public partial class CircleProjectsViewModel : CircleViewModelBase, ICircleViewModel
    {
        /// <summary>
        /// 打开(接单操作)
        /// </summary>
        public async void OpenProject()
        {
            var task = Task.Factory.StartNew(() =>
            {
                // Operation code "1" is sent for opening, and on success the same code is written
                // to TaskStatus below.
                var ret = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.OperateTask(this.SelectedProjectItem, "1", string.Empty);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // OperateTask reports only success or failure; on failure the item keeps both
                    // its status and its unread count.
                    if (!ret)
                    {
                        MyMessageBox.Show("调用任务操作接口失败，请联系管理员！");
                        return;
                    }

                    this.ClearTodoUnreadCount(this.SelectedProjectItem);

                    this.SelectedProjectItem.TaskStatus = "1";
                }));
            });

            await task;
        }

        /// <summary>
        /// 办结操作
        /// </summary>
        public async Task FinishProject()
        {
            var task = Task.Factory.StartNew(() =>
            {
                // Code "3" is sent; unlike opening, success also refreshes the item's collection
                // entry, raises ChangeTaskStatus and recomputes the life-cycle state, all only
                // after TaskStatus has become "3".
                var ret = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.OperateTask(this.SelectedProjectItem, "3", string.Empty);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!ret)
                    {
                        MyMessageBox.Show("调用任务操作接口失败，请联系管理员！");
                        return;
                    }

                    this.ClearTodoUnreadCount(this.SelectedProjectItem);

                    this.SelectedProjectItem.TaskStatus = "3";

                    this.UpdateProjectItemCollection(this.SelectedProjectItem);
                    this.ReportPropertyChanged("ChangeTaskStatus");
                    this.SetLifeCircleState(this.SelectedProjectItem);
                }));
            });

            await task;
        }

        /// <summary>
        /// 申请办结(项目经理操作)
        /// </summary>
        /// <param name="circle"></param>
        /// <param name="telist"></param>
        public async void ApplyFinished(DaldaNex.DataModel.ProjectCircleInfo circle, List<TaskEvaluate> telist, string isSuccessed, string reason)
        {
            var task = Task.Factory.StartNew(() =>
            {
                DaldaNex.BaseClass.FinishedProjectArgs args = new DaldaNex.BaseClass.FinishedProjectArgs();

                // Satisfication and Comment are sent empty here and carry values only in
                // ApproveFinished (operation "4"); this request instead carries the per-task
                // evaluations, the success flag and the reason.
                args.QuestionId = circle.QuestionId;
                args.BusinessNo = circle.BusinessNo;
                args.ProjectCircleId = circle.CircleId;
                args.Satisfication = "";
                args.Comment = "";
                args.OperateType = "3";
                args.EvaluateList = telist;
                args.IsSuccessed = isSuccessed;
                args.Reason = reason;
                var ret = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.ApplyProjectFinished(args);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // ApplyProjectFinished returns an int read three ways: negative means the call
                    // itself failed, positive means the server refused and put its text in the
                    // shared ErrorMessage, zero means success.
                    if (ret < 0)
                    {
                        MyMessageBox.Show("调用办结操作接口失败，请联系管理员！");
                        return;
                    }

                    if (ret > 0)
                    {
                        MyMessageBox.Show(DaldaNex.BaseClass.HttpRequestProjectCircles.Call.ErrorMessage);
                        // ErrorMessage lives on the shared Call instance, so it is cleared after
                        // display to keep a later refusal from showing stale text.
                        DaldaNex.BaseClass.HttpRequestProjectCircles.Call.ErrorMessage = string.Empty;
                        return;
                    }

                    circle.Bus_Status = "3";

                    // CanATOperate is withdrawn only when the signed-in user is this circle's
                    // ProjectManager, while IsBanJieVisibility and IsFenPaiVisibility are cleared
                    // for every user.
                    if (circle.ProjectManager == DaldaNex.Helper.ConfigManager.CurrentUserName)
                    {
                        this.CanATOperate = false;
                    }
                    IsBanJieVisibility = false;
                    IsFenPaiVisibility = false;
                }));
            });

            await task;
        }

        /// <summary>
        /// 审核同意时传入是评价成功还是失败(项目经理操作)
        /// </summary>
        /// <param name="circle"></param>
        /// <param name="level">是成功还是失败标识</param>
        /// <param name="commnet"></param>
        /// <param name="callback"></param>
        public async void ApproveFinished(DaldaNex.DataModel.ProjectCircleInfo circle, string level, string commnet, Action callback)
        {
            var task = Task.Factory.StartNew(() =>
            {
                DaldaNex.BaseClass.FinishedProjectArgs args = new DaldaNex.BaseClass.FinishedProjectArgs();

                args.QuestionId = circle.QuestionId;
                args.BusinessNo = circle.BusinessNo;
                args.ProjectCircleId = circle.CircleId;
                args.Satisfication = level;
                args.Comment = commnet;
                args.OperateType = "4";
                // An empty list rather than null is sent, so the request always has an evaluation
                // collection.
                args.EvaluateList = new List<TaskEvaluate>();
                var ret = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.ApplyProjectFinished(args);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ret < 0)
                    {
                        MyMessageBox.Show("调用办结操作接口失败，请联系管理员！");
                        return;
                    }

                    if (ret > 0)
                    {
                        MyMessageBox.Show(DaldaNex.BaseClass.HttpRequestProjectCircles.Call.ErrorMessage);
                        DaldaNex.BaseClass.HttpRequestProjectCircles.Call.ErrorMessage = string.Empty;
                        return;
                    }

                    circle.Bus_Status = "4";

                    // The matching business row in the AskBusinessViewModel singleton is marked
                    // finished if one exists; when no row has this BusinessNo the step is skipped
                    // and the unfinished-question list is still refreshed.
                    var businessItem = AskBusinessViewModel.Call.GenericItems.FirstOrDefault(it => it.BusinessNo == circle.BusinessNo);
                    if (businessItem != null)
                    {
                        businessItem.IsFinished = "1";
                    }

                    AskQuestionUnFinishedViewModel.Call.UpdateRecordList(circle.QuestionId);
                    // callback runs only on success, after the local lists have been updated; a
                    // null callback is allowed.
                    if (callback != null)
                    {
                        callback();
                    }
                }));
            });

            await task;
        }

        public async void SaveProjectContactNo(string projectId, string contactNo)
        {
            var task = Task.Factory.StartNew(() =>
            {
                // Unlike the other calls, this result carries its own IsTure flag and Desc
                // message, and Desc is shown as-is on failure.
                var ret = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.SaveProjectContactNo(projectId, contactNo);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!ret.IsTure)
                    {
                        MyMessageBox.Show(ret.Desc);
                        return;
                    }
                    // Writes through the selectedItem field rather than the SelectedItem property,
                    // and leaves contact-number edit mode only after the server accepted the
                    // value.
                    this.selectedItem.ProjectContactNo = contactNo;
                    this.IsProjectContactNoEdit = false;

                }));
            });

            await task;
        }

        public async void GetMarketAudit()
        {
            await Task.Factory.StartNew(() =>
            {
                // The lookup key is the selected item's ProjectContactNo, read on the background
                // thread.
                var marketAudit = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.GetMarketAuditInfo(SelectedItem.ProjectContactNo);

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Status "0" is success; any other value shows Desc and leaves the current
                        // panel flags unchanged.
                        if (marketAudit.Status != "0")
                        {
                            MyMessageBox.Show(marketAudit.Desc);
                            return;
                        }
                        this.MarketAudit = marketAudit;
                        // IsFinancialAccount and IsIncomeConfirm are set opposite to each other
                        // here, and GetIncomeConfim sets them the other way round.
                        this.IsFinancialAccount = true;
                        this.IsIncomeConfirm = false;
                    }));
            });
        }

        public async void GetIncomeConfim()
        {
            await Task.Factory.StartNew(() =>
            {
                var inComeCofirm = DaldaNex.BaseClass.HttpRequestProjectCircles.Call.GetInComeConfirmInfo(SelectedItem.ProjectContactNo);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (inComeCofirm.Status != "0")
                    {
                        MyMessageBox.Show(inComeCofirm.Desc);
                        return;
                    }
                    this.InComeConfim = inComeCofirm;
                    this.IsIncomeConfirm = true;
                    this.IsFinancialAccount = false;
                }));
            });
        }
    }

    public partial class AskBusinessViewModel
    {
        /// <summary>
        /// 加载业务流水项
        /// </summary>
        /// <returns></returns>
        public async Task LoadProjectDetails()
        {
            await Task.Factory.StartNew(() =>
            {
                // The detail is requested by the selected row's BusinessType and BusinessNo.
                var detail = DaldaNex.BaseClass.HttpRequestBusiness.Call.GetBusinessDetailsInfo(this.SelectedItem.BusinessType, this.SelectedItem.BusinessNo);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The result is stored on the AskBusinessViewModel.Call singleton rather than
                    // on this instance.
                    AskBusinessViewModel.Call.BusinessDetail = detail;
                }));
            });
        }
    }
}
