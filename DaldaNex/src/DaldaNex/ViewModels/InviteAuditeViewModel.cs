/*
 * Loads the invitation audits of the current user, shows one of them in detail and sends agree or
 * reject decisions back to the server. LoadInviteAuditeList makes the HTTP request on the calling
 * thread, then on the dispatcher hooks each entry's agree and reject callbacks, fills the bound
 * list and starts the avatar load. A background task looks up each avatar path and posts each
 * image back to the dispatcher. A decision goes through InviteAudit, and only a successful call
 * changes the entry's AuditStatus. UpdateInviteAuditeStatus applies a status that comes from
 * elsewhere to the list entry and to the open detail.
 */
using DaldaNex.DataModel;
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 邀请审核VM
    /// </summary>
    public class InviteAuditeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created eagerly when the type initializes; the public constructor still allows other
        /// instances, each with its own list.
        /// </summary>
        private static InviteAuditeViewModel instance = new InviteAuditeViewModel();
        public static InviteAuditeViewModel Call
        {
            get { return instance; }
        }

        private ObservableCollection<InviteAuditInfo> inviteAuditeList = new ObservableCollection<InviteAuditInfo>();

        public InviteAuditeViewModel()
        {

        }

        /// <summary>
        /// 邀请审核列表
        /// </summary>
        public ObservableCollection<InviteAuditInfo> InviteAuditeList
        {
            get { return inviteAuditeList; }
            set { inviteAuditeList = value; }
        }
        /// <summary>
        /// 加载邀请审核列表
        /// </summary>
        public void LoadInviteAuditeList()
        {
            // Clearing before the request means a null result leaves the view empty rather than
            // showing the previous entries.
            this.InviteAuditeList.Clear();
            // Blocks the caller until the request returns; null counts as failure, while an empty
            // list just adds nothing.
            List<InviteAuditInfo> list = HttpRequestInviteAudit.Call.GetInviteAuditList(ConfigManager.CurrentUserName);
            if (list == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("获取邀请审核列表接口返回为空！");

                }));
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (InviteAuditInfo item in list)
                {
                    // Routes the entry's agree and reject actions to AgreeCallback and
                    // RejectCallback of this instance.
                    this.AttachOrDetachCallback(item, true);
                    this.InviteAuditeList.Add(item);
                }
                // Runs after every Add because the background task enumerates InviteAuditeList.
                this.LoadBusinessCreatorAvatorImge();
            }));
        }

        /// <summary>
        /// 加载审核详情
        /// </summary>
        /// <param name="inviteAuditId"></param>
        public void LoadInviteAuditeDetail(string inviteAuditId)
        {
            InviteAuditInfo item = HttpRequestInviteAudit.Call.GetInviteAuditDetail(inviteAuditId);
            if (item == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("获取邀请审核详情接口返回为空！");

                }));
                return;
            }
            // The setter raises change notification so the detail view refreshes; on a null reply
            // the previous detail stays.
            this.InviteAuditDetail = item;
        }

        private void AttachOrDetachCallback(InviteAuditInfo item, bool attached)
        {
            if (attached)
            {
                item.AgreeCallback += AgreeCallback;
                item.RejectCallback += RejectCallback;
            }
            else
            {
                item.AgreeCallback -= AgreeCallback;
                item.RejectCallback -= RejectCallback;
            }
        }

        private void LoadBusinessCreatorAvatorImge()
        {
            // The SQLite lookup and file checks run off the UI thread; only building the
            // BitmapImage and assigning it are posted back.
            Task.Factory.StartNew(() =>
            {
                foreach (InviteAuditInfo item in this.InviteAuditeList)
                {
                    // Used when ProjectManager is empty or has no stored avatar file that exists
                    // on disk.
                    string url = "pack://application:,,,/DaldaNex;Component/Photo/avater/default.jpg";
                    if (!string.IsNullOrEmpty(item.ProjectManager))
                    {
                        string filePath = Global.SQLiteClient.GetAvater(item.ProjectManager);
                        if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
                        {
                            url = filePath;
                        }
                    }

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BitmapImage image = DaldaNex.BaseClass.ImageProcess.GetImageSource(url, -1, -1);
                        item.CircleLogoImage = image;
                    }));
                }
            });
        }

        private bool isAuditeDetail = false;
        /// <summary>
        /// 是否详情GRID可见
        /// </summary>
        public bool IsAuditeDetail
        {
            get
            {
                return isAuditeDetail;
            }
            set
            {
                isAuditeDetail = value;
                ReportPropertyChanged("IsAuditeDetail");
            }
        }

        /// <summary>
        /// Private backing property of InviteAuditDetail; it raises no notification itself.
        /// </summary>
        private InviteAuditInfo inviteAuditDetail
        {
            get;
            set;
        }
        /// <summary>
        /// 邀请详情
        /// </summary>
        public InviteAuditInfo InviteAuditDetail
        {
            get
            {
                return inviteAuditDetail;
            }
            set
            {
                inviteAuditDetail = value;
                ReportPropertyChanged("InviteAuditDetail");
            }
        }

        private void RejectCallback(InviteAuditInfo item)
        {
            // Reject sends type "0" and on success shows status "2"; on failure the status stays
            // as it was.
            if (InviteAudit(item.InviteAuditId, item.ProjectId, "0"))
            {
                item.AuditStatus = "2";
            }
        }

        private void AgreeCallback(InviteAuditInfo item)
        {
            // Agree sends type "1", and the shown status becomes "1" too.
            if (InviteAudit(item.InviteAuditId, item.ProjectId, "1"))
            {
                item.AuditStatus = "1";
            }
        }

        /// <summary>
        /// 邀请审核
        /// </summary>
        /// <param name="inviteAuditId"></param>
        /// <param name="projectCircleId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool InviteAudit(string inviteAuditId, string projectCircleId, string type)
        {
            // On failure a message box is queued and false is returned, so callers leave the
            // status unchanged.
            bool ret = HttpRequestInviteAudit.Call.LeaderShipAudit(inviteAuditId, projectCircleId, type);
            if (!ret)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("审核失败，请联系系统管理员！");
                }));
            }

            return ret;
        }
        /// <summary>
        /// 获取审核
        /// </summary>
        /// <param name="inviteAuditId"></param>
        /// <returns></returns>
        public InviteAuditInfo GetInviteAuditItem(string inviteAuditId)
        {
            // Returns the first entry with that id, or null if none matches.
            InviteAuditInfo item = InviteAuditeList.Where(p => p.InviteAuditId == inviteAuditId).FirstOrDefault();
            return item;
        }

        public void UpdateInviteAuditeStatus(string inviteAuditId, string statue)
        {
            // The lookup and change run on the dispatcher, so callers need not be on the UI
            // thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InviteAuditInfo item = this.InviteAuditeList.Where(p => p.InviteAuditId == inviteAuditId).FirstOrDefault();
                if (item != null)
                {
                   
                    // The status string is stored as given, without checking it.
                    item.AuditStatus = statue;
                    // The open detail is updated only when it shows the same invitation.
                    if (this.InviteAuditDetail != null && this.InviteAuditDetail.InviteAuditId == inviteAuditId)
                    {
                        this.InviteAuditDetail.AuditStatus = statue;
                    }
                }
            }));
        }
    }
}
