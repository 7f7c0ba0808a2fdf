using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DaldaNex.BaseClass;
using DaldaNex.Database;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using static DaldaNex.XMPPClinet;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 商机单列表（提出方、处理方）共用部分：按列表类型加载商机单、选中后在右侧加载内容、
    /// 操作后更新列表项，以及商机群组的系统消息、聊天消息和本地未读数。
    /// </summary>
    public abstract class BusinessListViewModelBase : BusinessViewModelBase
    {
        ObservableCollection<BusinessInfo> genericItems = new ObservableCollection<BusinessInfo>();
        public ObservableCollection<BusinessInfo> GenericItems
        {
            get { return genericItems; }
        }

        /// <summary>
        /// 请求列表时的 status：当前列表类型的值
        /// </summary>
        protected abstract string ListStatus { get; }

        /// <summary>
        /// 商机单是否属于当前列表
        /// </summary>
        protected abstract bool IsInCurrentView(BusinessInfo business);

        /// <summary>
        /// 加载当前类型的商机单列表，未读数取自本地库
        /// </summary>
        public void InitMessage()
        {
            string status = ListStatus;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var list = HttpRequestBusiness.Call.GetBusinessListByType(status, ConfigManager.CurrentUserName);
                    if (list == null)
                    {
                        Global.Log.Error("查询商机单列表返回为空, status: " + status);
                        return;
                    }
                    var unreads = SQLiteBusiness.Call.QueryAllBusinessUnreadCount(list.Select(it => it.BusinessNo).ToList());
                    foreach (var business in list)
                    {
                        if (business.DisplayTime.Length > 11)
                        {
                            business.DisplayTime = UtilityHelper.TimeTrans(business.DisplayTime);
                        }
                        var unread = unreads == null ? null : unreads.FirstOrDefault(it => it.BusinessId == business.BusinessNo);
                        if (unread != null)
                        {
                            business.UnReadCount = unread.UnreadCount;
                        }
                    }
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GenericItems.Clear();
                        foreach (var business in list)
                        {
                            GenericItems.Add(business);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    Global.Log.Error("查询商机单列表异常：" + ex.Message);
                }
            });
        }

        public override void OnSelectionChanged(BusinessInfo item)
        {
            if (item == null)
                return;
            SelectedItem = item;
            if (item.UnReadCount != 0)
            {
                item.UnReadCount = 0;
                SQLiteBusiness.Call.UpdateBusinessUnreadCount(item.Account, item.BusinessNo, 0);
            }
            BusinessContentViewModel.Call.LoadContentData(item);
        }

        /// <summary>
        /// 操作或系统消息之后更新列表项：新的商机单放到最前面，不再属于当前列表的移出列表
        /// </summary>
        public void UpdateItemAfterOperation(BusinessInfo business)
        {
            var item = GenericItems.FirstOrDefault(it => it.BusinessNo == business.BusinessNo);
            if (item == null)
            {
                if (IsInCurrentView(business))
                {
                    GenericItems.Insert(0, business);
                }
                return;
            }
            if (item != business)
            {
                item.BusinessState = business.BusinessState;
                item.BusinessHandler = business.BusinessHandler;
                item.DisplayTime = business.DisplayTime;
                if (!string.IsNullOrEmpty(business.IsFinished))
                    item.IsFinished = business.IsFinished;
                if (!string.IsNullOrEmpty(business.IsHandled))
                    item.IsHandled = business.IsHandled;
            }
            if (!IsInCurrentView(item))
            {
                GenericItems.Remove(item);
                var current = BusinessContentViewModel.Call.SelectedItem;
                if (current != null && current.BusinessNo == item.BusinessNo)
                {
                    BusinessContentViewModel.Call.ClearPage();
                }
            }
        }

        /// <summary>
        /// 商机单系统消息（转派、办结、结案等）：打开的商机单显示该消息，其余的计未读
        /// </summary>
        protected void OnBusinessSystemMessage(BusinessInfo business, MessageData msgdata, string op)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var current = BusinessContentViewModel.Call.SelectedItem;
                bool isOpen = current != null && current.BusinessNo == business.BusinessNo;
                if (isOpen && !string.IsNullOrEmpty(msgdata.MessageContent))
                {
                    BusinessContentViewModel.Call.InsertMessage(msgdata);
                }
                UpdateItemAfterOperation(business);
                var item = GenericItems.FirstOrDefault(it => it.BusinessNo == business.BusinessNo);
                if (!isOpen && item != null && !string.IsNullOrEmpty(msgdata.MessageContent))
                {
                    AddUnreadCount(item);
                }
            }));
        }

        /// <summary>
        /// 商机群组聊天消息：保存，打开的商机单显示或更新发送状态，其余的计未读
        /// </summary>
        protected void OnBusinessChatMessage(string account, string saveAccount, MessageData msgdata, MessageEventArgs e)
        {
            if (!string.IsNullOrEmpty(msgdata.MessageContent))
            {
                Global.SQLiteClient.AddMessageRecord(account, msgdata);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var current = BusinessContentViewModel.Call.SelectedItem;
                if (current != null && current.Account == account)
                {
                    if (msgdata.Direction == MessageData.SendDirection.Outing)
                        BusinessContentViewModel.Call.UpdateSendStatus(account, msgdata, msgdata.SenderTime);
                    else
                        BusinessContentViewModel.Call.InsertMessage(msgdata);
                    return;
                }
                var item = GenericItems.FirstOrDefault(it => it.Account == account);
                if (item != null && msgdata.Direction == MessageData.SendDirection.Incoming)
                {
                    AddUnreadCount(item);
                }
            }));
        }

        void AddUnreadCount(BusinessInfo item)
        {
            item.UnReadCount++;
            SQLiteBusiness.Call.UpdateBusinessUnreadCount(item.Account, item.BusinessNo, item.UnReadCount);
        }
    }
}
