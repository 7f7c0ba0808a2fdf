using System;
using DaldaNex.BaseClass;
using DaldaNex.DataModel;
using DaldaNex.Helper;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 提出方商机单：未完成/已完成列表，新建和编辑商机单。
    /// </summary>
    public partial class AskBusinessViewModel : BusinessListViewModelBase
    {
        /// <summary>
        /// Created together with the class, so the constructor subscribes to Global.MessageHandler
        /// when Call is first used. The handler must already exist by then.
        /// </summary>
        private static AskBusinessViewModel instance = new AskBusinessViewModel();
        public static AskBusinessViewModel Call
        {
            get { return instance; }
        }

        public AskBusinessViewModel()
        {
            Global.MessageHandler.AskBusinessSystemMessageEvent += OnBusinessSystemMessage;
            Global.MessageHandler.AskBusinessChatMessageEvent += OnBusinessChatMessage;
        }

        /// <summary>
        /// 当前列表类型
        /// </summary>
        public BusinessListType CurrentBussiView { get; set; } = BusinessListType.UnFinished;

        private BusinessInfo businessDetail;
        /// <summary>
        /// 正在查看的商机单详情
        /// </summary>
        public BusinessInfo BusinessDetail
        {
            get { return businessDetail; }
            set { businessDetail = value; ReportPropertyChanged("BusinessDetail"); }
        }

        private bool isShowDetails;
        /// <summary>
        /// 内容页是否展开商机单详情
        /// </summary>
        public bool IsShowDetails
        {
            get { return isShowDetails; }
            set { isShowDetails = value; ReportPropertyChanged("IsShowDetails"); }
        }

        protected override string ListStatus
        {
            // The list status sent is the enum's underlying integer as text, so renumbering
            // BusinessListType changes what is requested.
            get { return ((int)CurrentBussiView).ToString(); }
        }

        protected override bool IsInCurrentView(BusinessInfo business)
        {
            // An item belongs to the Finished view only when IsFinished is "1". Every other item
            // belongs to any other view.
            return (business.IsFinished == "1") == (CurrentBussiView == BusinessListType.Finished);
        }

        /// <summary>
        /// 提交商机单："0" 新建，"1" 编辑
        /// </summary>
        public async void OnOperateBusinessSheet(string opType, BusinessInfo business)
        {
            // The method is async void, so nothing reaches the caller. Every exception ends here
            // and is only logged.
            try
            {
                if (opType == "0")
                {
                    var ret = await HttpRequestBusiness.Call.OnCreateBusiness(business);
                    if (ret == null || ret.Status != 0)
                    {
                        MyMessageBox.Show("创建商机单失败:" + (ret == null ? "接口返回为空" : ret.Desc));
                        return;
                    }
                    business.BusinessNo = ret.BusinessNo;
                    business.BusinessId = ret.BusinessId;
                    business.Account = ret.GroupAccount;
                    business.BusinessDisplayTitle = ret.BusinessShowTitle;
                    business.BusinessBaseType = ret.BusinessBaseType;
                    business.CreateTime = business.DisplayTime = ret.CreateDate;
                    business.BusinessCreator = ConfigManager.CurrentUserName;
                    business.IsFinished = "0";
                    // Runs only after the server's number, id and title are copied, so the list
                    // shows the created order with them.
                    UpdateItemAfterOperation(business);
                    MyMessageBox.Show("商机单创建成功");
                }
                else if (opType == "1")
                {
                    // The edit request is synchronous, and its result must be non-null because
                    // Status is read directly.
                    var ret = HttpRequestBusiness.Call.OnEditBusiness(business);
                    if (ret.Status != 0)
                    {
                        MyMessageBox.Show("编辑商机单失败:" + ret.Desc);
                        return;
                    }
                    MyMessageBox.Show("商机单保存成功");
                    var current = BusinessContentViewModel.Call.SelectedItem;
                    // The content page reloads only when it is showing the order that was just
                    // edited.
                    if (current != null && current.BusinessNo == business.BusinessNo)
                    {
                        BusinessContentViewModel.Call.LoadContentData(current);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("提交商机单异常：" + ex.Message);
            }
        }
    }
}
