/*
 * Keeps one shared view model for requirement circles. It loads the circle list from the server on
 * a background task and rebuilds GenericItems on the dispatcher. Choosing a circle clears the
 * shown chat and record lists, then loads members, requirement records and recent chat off the UI
 * thread; each result is dropped if another circle was chosen meanwhile. InitMessage hooks the
 * message handler so live chat, record, member and notify messages update the selected circle or
 * reload the list. GetProjectType must run before CreateProject, because CreateProject maps the
 * chosen type name through the list GetProjectType caches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using static DaldaNex.XMPPClinet;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 需求圈（智库）：圈子列表、选中圈子的需求单、群聊和成员；由需求单创建项目圈
    /// </summary>
    public class CircleRequirementsViewModel : CircleViewModelBase, ICircleViewModel
    {
        private static CircleRequirementsViewModel instance = new CircleRequirementsViewModel();
        public static CircleRequirementsViewModel Call
        {
            get { return instance; }
        }

        private static bool isAreaChecked;
        private static bool isAreaSupported;
        /// <summary>
        /// 当前用户所在地区是否开通商机需求；登录后向服务器查询一次
        /// </summary>
        public static bool IsAreaSupported
        {
            // While logged out this returns false without touching the cache. The first logged-in
            // read sets isAreaChecked before the server call, so later reads return the cached
            // answer; if that call throws, the flag is already set while the cached value is still
            // false.
            get
            {
                if (!MainViewModel.Call.LoginState)
                    return false;
                if (isAreaChecked)
                    return isAreaSupported;
                isAreaChecked = true;
                isAreaSupported = Global.HttpClient.GetSupportedFunctionByType("business_require", ConfigManager.CurrentUserName);
                return isAreaSupported;
            }
        }

        /// <summary>
        /// Number of most recent group messages fetched when a circle is opened; it is also the
        /// threshold for CanLoadMoreMessages.
        /// </summary>
        private int chatMessageCount = 50;
        /// <summary>
        /// Filled only by GetProjectType. CreateProject searches it by Para1 name, so while it is
        /// empty every project gets an empty SubType.
        /// </summary>
        private List<CommonArgs> projectTypes = new List<CommonArgs>();

        private ObservableCollection<CircleInfo> genericItems = new ObservableCollection<CircleInfo>();
        public ObservableCollection<CircleInfo> GenericItems
        {
            get { return genericItems; }
        }

        private CircleInfo selectedItem;
        public CircleInfo SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; ReportPropertyChanged("SelectedItem"); }
        }

        private ObservableCollection<RequirmentCircleRecord> requirementItems = new ObservableCollection<RequirmentCircleRecord>();
        public ObservableCollection<RequirmentCircleRecord> RequirementItems
        {
            get { return requirementItems; }
        }

        /// <summary>
        /// 选中的需求单，创建项目时用它的问题编号
        /// </summary>
        public RequirmentCircleRecord SelectedRecord { get; set; }

        /// <summary>
        /// 加载需求圈列表，并接收需求圈的聊天、需求单、成员和派单消息
        /// </summary>
        public void InitMessage()
        {
            // Each handler is removed before it is added, so calling InitMessage again does not
            // attach it twice and deliver every message twice.
            Global.MessageHandler.RequirmentCircleChatMsgEvent -= OnCircleChatMessage;
            Global.MessageHandler.RequirmentCircleChatMsgEvent += OnCircleChatMessage;
            Global.MessageHandler.RequirementCircleSystemMessageEvent -= OnCircleSystemMessage;
            Global.MessageHandler.RequirementCircleSystemMessageEvent += OnCircleSystemMessage;
            Global.MessageHandler.RCircleAddMemberEvent -= OnCircleMemberChanged;
            Global.MessageHandler.RCircleAddMemberEvent += OnCircleMemberChanged;
            Global.MessageHandler.RequirmentMessageNotifyEvent -= OnCircleNotify;
            Global.MessageHandler.RequirmentMessageNotifyEvent += OnCircleNotify;
            QueryCircles();
        }

        public void QueryCircles()
        {
            Task.Factory.StartNew(() =>
            {
                var circles = HttpRequestProjectCircles.Call.GetRequirementCircles(ConfigManager.CurrentUserName);
                // A null answer is logged and the current list is left as it was.
                if (circles == null)
                {
                    Global.Log.Error("查询需求圈列表失败");
                    return;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.GenericItems.Clear();
                    foreach (var circle in circles)
                    {
                        this.GenericItems.Add(circle);
                    }
                }));
            });
        }

        public void OnSelectionChanged(CircleInfo item)
        {
            if (item == null)
                return;
            this.SelectedItem = item;
            // The record belongs to the previous circle, so it is cleared to stop CreateProject
            // from using its question id.
            this.SelectedRecord = null;
            this.CircleName = item.CircleName;
            this.CircleTags = item.CircleTags;
            this.ChatMessageList.Clear();
            this.RequirementItems.Clear();
            // Members and records load one after another on the background thread, then the chat
            // history is awaited. Nothing waits on this task, so the method returns at once.
            Task.Factory.StartNew(async () =>
            {
                this.LoadMembers(item.CircleId, "1");
                this.LoadItems(item);
                await this.LoadChatMessages(item.GroupAccount);
            });
        }

        private void LoadItems(CircleInfo circle)
        {
            // A null result leaves the current records untouched.
            var items = HttpRequestProjectCircles.Call.GetRequirementCircleItems(ConfigManager.CurrentUserName, circle, "1", "1000");
            if (items == null)
                return;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Reference check: if the user picked another circle while the request ran, these
                // records belong to the old one and are discarded.
                if (this.SelectedItem != circle)
                    return;
                this.RequirementItems.Clear();
                foreach (var item in items)
                {
                    this.RequirementItems.Add(item);
                }
            }));
        }

        private async Task LoadChatMessages(string account)
        {
            if (string.IsNullOrEmpty(account))
                return;
            try
            {
                var result = await MessageHelper.GetGroupchatMessages(account, 0, chatMessageCount);
                // Set from the server total: with 120 messages and 50 fetched it is true, with 30
                // it is false.
                this.CanLoadMoreMessages = result.TotalCount > chatMessageCount;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Compares by group account to drop history that arrives after the selection
                    // moved to another circle or was cleared.
                    if (this.SelectedItem == null || this.SelectedItem.GroupAccount != account)
                        return;
                    // Walking backwards and inserting at index 0 keeps the server order at the
                    // top, ahead of any live messages already added. For [A, B, C] it inserts C,
                    // then B, then A, giving A, B, C. Messages whose ID is already listed, such as
                    // a live message also present in the history, are skipped.
                    for (int i = result.Messages.Count - 1; i >= 0; i--)
                    {
                        var msg = result.Messages[i];
                        if (!this.ChatMessageList.Any(it => it.ID == msg.ID))
                            this.ChatMessageList.Insert(0, msg);
                    }
                    // Raises a change notice for the name ScrollToEnd, which is not a property
                    // here, so the view can scroll down once the history is in place.
                    this.ReportPropertyChanged("ScrollToEnd");
                }));
            }
            catch (Exception ex)
            {
                Global.Log.Error("需求圈 聊天信息异常：" + ex.Message + "群组ID:" + account);
            }
        }

        public async Task SendRichText(string text)
        {
            // Without a selected circle there is no group account, so nothing is sent.
            if (this.SelectedItem == null)
                return;
            await SendRichText(text, this.SelectedItem.GroupAccount);
        }

        #region 创建项目
        /// <summary>
        /// 项目类型名称；创建项目时按名称取类型编号
        /// </summary>
        public List<string> GetProjectType()
        {
            try
            {
                // Each call replaces the cached list. On an exception the list becomes empty, so a
                // later CreateProject gets an empty SubType.
                projectTypes = HttpRequestProjectCircles.Call.GetProjectType(ConfigManager.CurrentUserName);
            }
            catch (Exception ex)
            {
                Global.Log.Error("查询项目类型异常：" + ex.Message);
                projectTypes = new List<CommonArgs>();
            }
            // Returns the Para1 names in server order; Para2 of the matching entry becomes SubType
            // in CreateProject.
            return projectTypes.Select(it => it.Para1).ToList();
        }

        /// <summary>
        /// 由选中的需求单在选中的需求圈下创建项目圈；logo 先上传，成功后刷新项目圈列表
        /// </summary>
        public void CreateProject(string projectname, string projectdescription, string uploadlogopath, string typeName)
        {
            // Without a selected circle the call does nothing and shows no message.
            if (this.SelectedItem == null)
                return;
            CreateProjectArgs input = new CreateProjectArgs();
            input.ProjectName = projectname;
            input.ProjectDescription = projectdescription;
            input.ProjectTags = this.SelectedItem.CircleTags;
            input.CircleId = this.SelectedItem.CircleId;
            // With no selected record, the project is created with an empty question id.
            input.QuestionId = this.SelectedRecord != null ? this.SelectedRecord.QuestionId : "";
            // The member list is copied here on the calling thread, before the background work
            // starts.
            input.ProjectMembers = this.ProjectMemberList.ToList();
            // The type is matched by display name against the list cached by GetProjectType; an
            // unmatched name gives an empty SubType.
            var type = projectTypes.FirstOrDefault(it => it.Para1 == typeName);
            input.SubType = type != null ? type.Para2 : "";

            Task.Factory.StartNew(async () =>
            {
                // The logo is optional: a missing file, or an empty id from the upload, leaves
                // LogoUrls unset, and the project is still created.
                if (!string.IsNullOrEmpty(uploadlogopath) && File.Exists(uploadlogopath))
                {
                    var fileId = await Global.HttpClient.UploadFile(Path.GetFileName(uploadlogopath), File.ReadAllBytes(uploadlogopath));
                    // LogoUrls maps the server file id to the local path it came from.
                    if (!string.IsNullOrEmpty(fileId))
                        input.LogoUrls = new Dictionary<string, string>() { { fileId, uploadlogopath } };
                }
                bool created = false;
                try
                {
                    // An exception is logged and treated as a failed creation.
                    created = await HttpRequestProjectCircles.Call.OnCreateProject(input, ConfigManager.CurrentUserName);
                }
                catch (Exception ex)
                {
                    Global.Log.Error("创建项目异常：" + ex.Message);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show(created ? "项目创建成功" : "项目创建失败");
                }));
                // Only a successful creation reloads the project circle list, and it runs from
                // this background task.
                if (created)
                    CircleProjectsViewModel.Call.QueryProjectCircles();
            });
        }
        #endregion

        #region 需求圈消息
        private void OnCircleChatMessage(string account, string saveAccount, MessageData msgdata, MessageEventArgs e)
        {
            // Messages with content are stored for whichever circle account they came from, not
            // only the selected one.
            if (!string.IsNullOrEmpty(msgdata.MessageContent))
            {
                Global.SQLiteClient.AddMessageRecord(account, msgdata);
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The on-screen chat is updated only for the selected circle. The check runs on
                // the dispatcher, so it sees the current selection.
                if (this.SelectedItem != null && this.SelectedItem.GroupAccount == account)
                    this.InsertMessage(msgdata);
            }));
        }

        private void OnCircleSystemMessage(RequirmentCircleRecord record, MessageData msgdata, string op)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The selection is read on the dispatcher and captured. The reload below therefore
                // targets this circle, and LoadItems drops its result if the user moves on.
                var circle = this.SelectedItem;
                if (circle == null || circle.CircleId != record.CircleId)
                    return;
                // A system message without content still triggers the record reload but adds
                // nothing to the chat.
                if (!string.IsNullOrEmpty(msgdata.MessageContent))
                    this.InsertMessage(msgdata);
                Task.Factory.StartNew(() => this.LoadItems(circle));
            }));
        }

        private void OnCircleMemberChanged(string groupAccount, string operateType, List<string> changedMembers)
        {
            // Only a change in the selected circle's group reloads the members; other circles are
            // ignored.
            var circle = this.SelectedItem;
            if (circle != null && circle.GroupAccount == groupAccount)
                Task.Factory.StartNew(() => this.LoadMembers(circle.CircleId, "1"));
        }

        private void OnCircleNotify(RequirmentCircleRecord record)
        {
            // Any requirement notification reloads the whole circle list; the record itself is not
            // used.
            QueryCircles();
        }
        #endregion
    }
}
