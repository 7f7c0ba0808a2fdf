/*
 * Loads and shows the details of the project circle in SelectedItem: income confirmation data,
 * quote and material rights, life-cycle state, contact number, responsible people and satisfaction
 * records. Most loaders start background work with Task.Factory.StartNew and return at once. They
 * write results back through Dispatcher.Invoke or BeginInvoke, or straight into properties that
 * raise change notices. CircleViewModelBase.InComeConfirmInfo is a static list shared by every
 * view model. A single static instance of the class is created when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using DaldaNex.BaseClass;
using System.Windows.Documents;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Threading;
using System.Net.Sockets;

namespace DaldaNex.ViewModels
{
    public partial class CircleProjectsViewModel : CircleViewModelBase, ICircleViewModel
    {
        /// <summary>
        /// The three collection views are registered as dependency properties owned by this type,
        /// with no default metadata.
        /// </summary>
        public static readonly DependencyProperty CurrentCollectionViewProperty = DependencyProperty.Register(
                         "CurrentCollectionView", typeof(ICollectionView), typeof(CircleProjectsViewModel));
        public static readonly DependencyProperty ProjectCollectionViewProperty = DependencyProperty.Register(
                         "ProjectCollectionView", typeof(ICollectionView), typeof(CircleProjectsViewModel));
        public static readonly DependencyProperty MonthFeedCollectionViewProperty = DependencyProperty.Register(
                         "MonthFeedCollectionView", typeof(ICollectionView), typeof(CircleProjectsViewModel));

        /// <summary>
        /// Created eagerly as soon as the class is first touched, so the constructor runs before
        /// any caller can reach this instance.
        /// </summary>
        public static CircleProjectsViewModel instance = new CircleProjectsViewModel();

        /// <summary>
        /// Returns as soon as the background task is queued. StartNew on an async lambda yields a
        /// Task&lt;Task&gt; that nobody awaits, so the caller neither waits for the load nor sees
        /// its exceptions.
        /// </summary>
        public void LoadInComeConfirmInfo()
        {
            // A missing, blank or
            // whitespace-only number stops the load here.
            this.IsContactNoNullOrEmpty = string.IsNullOrWhiteSpace(this.SelectedItem.ProjectContactNo);
            if (this.IsContactNoNullOrEmpty) return;
            Task.Factory.StartNew(async () =>
           {
               // The shared static list is emptied before the request, so other readers see no
               // entries while the fetch is running.
               if (CircleViewModelBase.InComeConfirmInfo != null)
                   CircleViewModelBase.InComeConfirmInfo.Clear();

               var projectInfo = await HttpProjectCircleHelper.GetProjectItemList(this.SelectedItem.CircleId);
               // With no project info, only the quote check is hidden, on the UI thread, and the
               // shared list stays empty.
               if (projectInfo == null)
               {
                   Dispatcher.Invoke(new ThreadStart(() =>
                   {
                       this.IsQuoteCheckVisible = false;
                   }));
                   return;
               }
               // The list is replaced with the one from the response; it is not merged.
               CircleViewModelBase.InComeConfirmInfo = projectInfo.InComeConfirmInfo;
               if (this.IsNoBudgetAudit)
                   this.IsQuoteCheckVisible = false;
           });
        }
        private bool isQuoteCheckVisible;
        /// <summary>
        /// The setter raises a change notice on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsQuoteCheckVisible
        {
            get
            {
                return this.isQuoteCheckVisible;
            }
            set
            {
                this.isQuoteCheckVisible = value;
                this.ReportPropertyChanged("IsQuoteCheckVisible");
            }
        }
        /// <summary>
        /// Each read sends a fresh request for the selected circle and nothing is cached. It is
        /// null while no item is selected.
        /// </summary>
        public QuoteRightInfo QuoteRightInfo
        {
            get
            {
                if (this.SelectedItem == null) return null;
                return HttpRequestProjectCircles.Call.CheckWatchQuoteRight(this.SelectedItem.CircleId);
            }
        }
        public bool IsMyCheckedProjects
        {
            get; set;
        }
        /// <summary>
        /// The flag is stored first and then the circle list query is run again.
        /// </summary>
        public void LoadMyCheckedProjects(bool isChecked)
        {
            this.IsMyCheckedProjects = isChecked;
            QueryProjectCircles();
        }
        /// <summary>
        /// Holds "1" or "0" and is written only as a side effect of reading CheckMaterialApply.
        /// </summary>
        public string IsApplyMaterial
        {
            get; set;
        }
        /// <summary>
        /// Example: the server says false, the life state is "2" and the current user is the
        /// project manager. The property then returns true, but IsApplyMaterial stays "0" because
        /// it is set before the OR.
        /// </summary>
        public bool CheckMaterialApply
        {
            get
            {
                if (this.SelectedItem == null) return false;
                var isApply = HttpRequestProjectCircles.Call.MaterailApplyCheck(this.SelectedItem.CircleId);
                this.IsApplyMaterial = isApply == true ? "1" : "0";
                isApply = isApply || ((this.CurrentProjectLifeState == "2") && (ConfigManager.CurrentUserName == this.SelectedItem.ProjectManager));
                return isApply;
            }
        }
        /// <summary>
        /// Acts only on the single SubTypeId/TaskStatus pair below. It updates both the view
        /// model's state and the first GenericItems entry with the same CircleId.
        /// </summary>
        private void SetLifeCircleState(ProjectCircleRecord task)
        {
            if (task == null) return;
            if (task.SubTypeId == "2001" && task.TaskStatus == "3")
            {
                this.CurrentProjectLifeState = "2";
                var item = GenericItems.FirstOrDefault(it => it.CircleId == task.CircleInfo.CircleId);
                if (item != null)
                {
                    item.ProjectLifeCircle = this.CurrentProjectLifeState;
                }
            }
        }

        private bool isCanEditContactNo;
        /// <summary>
        /// Raises a change notice on every assignment.
        /// </summary>
        public bool IsCanEditContactNo
        {
            get { return this.isCanEditContactNo; }
            set { this.isCanEditContactNo = value; this.ReportPropertyChanged("IsCanEditContactNo"); }
        }

        /// <summary>
        /// Fire-and-forget wrapper; callers cannot await or observe the details load.
        /// </summary>
        private void LoadBusinessDetails()
        {
            Task.Factory.StartNew(async () =>
            {
                await this.LoadProjectDetails();
            });
        }

        /// <summary>
        /// Does nothing when ProjectExtendInfo is null. A blank WeekPlan gets a placeholder before
        /// the request, and only the first BaseInfo record is used.
        /// </summary>
        public async Task LoadProjectDetails()
        {
            if (this.ProjectExtendInfo != null)
            {
                if (string.IsNullOrWhiteSpace(this.ProjectExtendInfo.WeekPlan)) this.ProjectExtendInfo.WeekPlan = "无";
                var projectId = this.ProjectExtendInfo.ProjectId;
                var result = await HttpProjectCircleHelper.GetProjectBaseinfo(projectId);
                // True when the current user type is not a defined ProjectTypeSpecial value.
                var isNotSpecial = !Enum.IsDefined(typeof(ProjectTypeSpecial), ConfigManager.CurrentUserType);

                // Both the transport flag and errcode 0 are needed to fill the fields; any other
                // outcome clears them. Success with Total 0 matches neither branch, so the earlier
                // values stay.
                if (result.IsSuccess && result.errcode == 0)
                {
                    if (result.Total > 0)
                    {
                        Dispatcher.Invoke(new ThreadStart(() =>
                        {
                            this.ProjectExtendInfo.TotalDesigner = result.BaseInfo[0].Designer;
                            //物业负责人
                            this.ProjectExtendInfo.PropertyPharse = result.BaseInfo[0].ProChargeUser;
                            //暖通负责人
                            this.ProjectExtendInfo.NuantongPharse = result.BaseInfo[0].WarmChargeUser;
                            //给排水负责人
                            this.ProjectExtendInfo.GPSPharse = result.BaseInfo[0].DisChargeUser;
                            this.ProjectExtendInfo.LightingPharse = result.BaseInfo[0].LndChargeUser;

                            this.ProjectExtendInfo.ArchitectPharse = result.BaseInfo[0].ArchChargeUser; //建专场
                            this.ProjectExtendInfo.StructurePharse = result.BaseInfo[0].StructChargeUser; //结构场
                            this.ProjectExtendInfo.ElectricPharse = result.BaseInfo[0].PowerChargeUser; //电气场

                            this.ProjectExtendInfo.TotalDesigner = result.BaseInfo[0].Designer;
                            // For users outside ProjectTypeSpecial, the same fields are assigned
                            // again from the first record.
                            if (isNotSpecial)
                            {
                                //物业负责人
                                this.ProjectExtendInfo.PropertyPharse = result.BaseInfo[0].ProChargeUser;
                                //暖通负责人
                                this.ProjectExtendInfo.NuantongPharse = result.BaseInfo[0].WarmChargeUser;
                                //给排水负责人
                                this.ProjectExtendInfo.GPSPharse = result.BaseInfo[0].DisChargeUser;
                                this.ProjectExtendInfo.LightingPharse = result.BaseInfo[0].LndChargeUser;


                                this.ProjectExtendInfo.ArchitectPharse = result.BaseInfo[0].ArchChargeUser; //建专场
                                this.ProjectExtendInfo.StructurePharse = result.BaseInfo[0].StructChargeUser; //结构场
                                this.ProjectExtendInfo.ElectricPharse = result.BaseInfo[0].PowerChargeUser; //电气场
                            }

                            this.ProjectExtendInfo.ChiefArchitect = result.BaseInfo[0].ChiefDesigner;

                            // Example: Designer "A" and ProjectSupport "B" give TotalDesigner "A
                            // <label>:B", with two spaces and a localized label. ChiefArchitect
                            // gets the same suffix.
                            if (!string.IsNullOrEmpty(result.BaseInfo[0].ProjectSupport))
                            {
                                this.ProjectExtendInfo.TotalDesigner = this.ProjectExtendInfo.TotalDesigner + "  " + HttpProjectCircleHelper.ChangeCulture("MyProjectState", "ProjectSupport") + ":" + result.BaseInfo[0].ProjectSupport;
                                this.ProjectExtendInfo.ChiefArchitect = this.ProjectExtendInfo.ChiefArchitect + "  " + HttpProjectCircleHelper.ChangeCulture("MyProjectState", "ProjectSupport") + ":" + result.BaseInfo[0].ProjectSupport;
                            }
                        }));

                    }
                }
                else
                {
                    Dispatcher.Invoke(new ThreadStart(() =>
                    {
                        this.ProjectExtendInfo.TotalDesigner = string.Empty;
                        //物业负责人
                        this.ProjectExtendInfo.PropertyPharse = string.Empty;
                        //暖通负责人
                        this.ProjectExtendInfo.NuantongPharse = string.Empty;
                        //给排水负责人
                        this.ProjectExtendInfo.GPSPharse = string.Empty;
                        this.ProjectExtendInfo.LightingPharse = string.Empty;

                        this.ProjectExtendInfo.ArchitectPharse = string.Empty; //建专场
                        this.ProjectExtendInfo.StructurePharse = string.Empty; //结构场
                        this.ProjectExtendInfo.ElectricPharse = string.Empty; //电气场

                        this.ProjectExtendInfo.TotalDesigner = string.Empty;
                        this.ProjectExtendInfo.ChiefArchitect = string.Empty;
                    }));
                }
                // The version switch picks which local SQLite lookup decides satisfaction.
                // IsExistSatisfaction is only ever set to true here and never reset to false.
                try
                {
                    ProjectSatisfaction projectSatis = null;
                    if (ConfigManager.VersionControl("Pro_4.1_nsh"))
                    {
                        projectSatis = await Global.SQLiteClient.GetProjectSatisfactionById(projectId);
                        if (null != projectSatis)
                        {
                            this.IsExistSatisfaction = true;
                        }
                    }
                    else
                    {
                        List<ProjectHistoryInfo> projecthis = await Global.SQLiteClient.HandleProjectId(projectId);
                        if (null != projecthis && projecthis.Count > 0)
                        {
                            this.IsExistSatisfaction = true;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Global.Log.Info("计算mydata_his满意度失败" + e.Message);
                }
            }
        }
        /// <summary>
        /// CircleId is captured before the task starts, so the save targets the item selected at
        /// call time. The reload after a successful save reads SelectedItem again, at the time it
        /// finishes.
        /// </summary>
        public void SaveProjectContactNo(string contactNo)
        {
            var projectId = this.selectedItem.CircleId;
            Task.Factory.StartNew(async () =>
            {
                var result = await HttpProjectCircleHelper.SetProjectContactNo(projectId, contactNo);
                if (result.IsSuccess)
                {
                    await this.LoadCircleDetailsContact(this.SelectedItem.CircleId);
                    // The confirmation is queued on the UI thread. A failed save shows no message.
                    this.Dispatcher.BeginInvoke(new Action(() => MyMessageBox.Show("办公电话修改成功！", "提示：", "")));
                }
            });
        }
        /// <summary>
        /// Null until the first read. The first read queries the server and later reads reuse the
        /// cached answer.
        /// </summary>
        private bool? isQuoteAreaSupported;
        public bool IsQuoteAreaSupported
        {
            get
            {
                if (isQuoteAreaSupported == null)
                    isQuoteAreaSupported = Global.HttpClient.GetSupportedFunctionByType("new_circle", ConfigManager.CurrentUserName);
                return (bool)isQuoteAreaSupported == true && isQuoteAreaSupported != null;
            }
        }

        /// <summary>
        /// Any exception thrown synchronously by LoadMembers is logged instead of being passed on
        /// to the caller.
        /// </summary>
        private async Task LoadMember()
        {
            try
            {
                LoadMembers(this.SelectedItem.CircleId, "2");
            }
            catch (Exception e)
            {
                Global.Log.Info("查询圈子人员异常=> " + e.Message);
            }

        }
        #region 任务相关
        /// <summary>
        /// Shows a fixed message box when the project task request returns nothing.
        /// </summary>
        private static void ShowEmptyTaskFeedbackMessage()
        {
            MyMessageBox.Show("获取项目任务接口返回为空！", "", "");
        }
        #endregion
    }
}
