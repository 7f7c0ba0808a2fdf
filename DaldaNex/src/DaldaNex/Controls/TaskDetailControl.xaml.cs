/*
 * Shows details for either one task or one project in a user control, chosen by the IsTask
 * dependency property. InitControl remembers the last id, skips repeat calls for it, and starts a
 * background task that fetches the record through HttpRequestProjectCircles. Every change to
 * controls from that work is posted back with Dispatcher.BeginInvoke. A project load may also
 * download a logo, and the download's finished event sets the image. A task load fills the text
 * fields and calls UpdateTaskState, which switches on one of three status images from TaskStatus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Threading;
using System.Threading.Tasks;

using DaldaNex.DataModel;
using DaldaNex.BaseClass;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// TaskDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class TaskDetailControl : UserControl
    {
        /// <summary>
        /// Id most recently passed to InitControl. It is set on the calling thread before the
        /// background load starts, so a second call with the same id returns early even while the
        /// first load is still running.
        /// </summary>
        private string itemId = string.Empty;

        /// <summary>
        /// Registered with no metadata, so it defaults to false and the control loads project
        /// details unless IsTask is set. It is read when InitControl runs, so changing it
        /// afterwards does not reload anything.
        /// </summary>
        public static DependencyProperty IsTaskProperty = DependencyProperty.Register("IsTask", typeof(bool), typeof(TaskDetailControl), null);
        public bool IsTask
        {
            get
            {
                return (bool)GetValue(IsTaskProperty);
            }
            set
            {
                SetValue(IsTaskProperty, value);
            }
        }

        public TaskDetailControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An empty id clears only the text fields of the panel IsTask selects and resets itemId,
        /// so the next id loads again.
        /// </summary>
        public void InitControl(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                if (IsTask)
                {
                    taskSender.Text = "";
                    taskTime.Text = "";
                    taskDesc.Text = "";
                }
                else
                {
                    projectNo.Text = "";
                    projectName.Text = "";
                    projectDesc.Text = "";
                }
                this.itemId = string.Empty;
                return;
            }
            // A repeated id refetches nothing, so callers can invoke this on every selection
            // change.
            if (id == this.itemId)
            {
                return;
            }
            this.itemId = id;
            // The loaders run on a thread-pool task, so they may only touch controls through the
            // Dispatcher.
            if (IsTask)
            {
                Task.Factory.StartNew(() =>
                {
                    this.LoadTaskDetail(id);
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    this.LoadProjectDetail(id);
                });
            }
        }

        private void LoadProjectDetail(string id)
        {
            // The request returns its result synchronously on this background thread.
            var circle = HttpRequestProjectCircles.Call.GetProjectDetailInfo(id);
            if (circle == null)
            {
                // The message box is posted to the UI thread because this method runs on a
                // background thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("查询项目详情接口返回为空！");
                }));
                return;
            }

            if (circle != null)
            {
                //下载logo
                if (!string.IsNullOrEmpty(circle.CircleLogo))
                {
                    // A new manager is created for each load. The handler unsubscribes itself when
                    // the download finishes, so the subscription does not outlive that one
                    // download.
                    DownloadManager downManager = new DownloadManager();
                    downManager.DownloadFinished += DownloadManager_DownloadFinished;
                    downManager.DownloadFile(circle.CircleLogo);
                }

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    projectNo.Text = circle.CircleId;
                    // The parent name is prefixed to the circle name, e.g. parent "A" and circle
                    // "B" show as "A - B".
                    projectName.Text = circle.ParentCircleName + " - " + circle.CircleName;
                    projectDesc.Text = circle.CircleDesc;
                }));
            }
        }

        private void DownloadManager_DownloadFinished(object sender, DownEventArgs e)
        {
            DownloadManager downManager = sender as DownloadManager;
            // Detaches from the manager that raised the event, since each manager is used for only
            // one download.
            downManager.DownloadFinished -= DownloadManager_DownloadFinished;
            // The event carries the downloaded file's path in CommonReturnParas. An empty or
            // non-string value leaves the current logo unchanged.
            var filePath = e.CommonReturnParas as string;
            if (!string.IsNullOrEmpty(filePath))
            {
                //加载图片
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The Uri(string) constructor requires an absolute path. The image is created
                    // on the UI thread inside the posted action.
                    this.logo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(filePath));
                }));
            }
        }

        private void LoadTaskDetail(string id)
        {
            var circles = HttpRequestProjectCircles.Call.GetTaskDetailInfo(id);
            if (circles == null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MyMessageBox.Show("查询任务详情接口返回为空！");
                }));
                return;
            }

            // Only the first record of the returned collection is shown. An empty collection
            // leaves the fields as they were, with no message.
            var curItem = circles.FirstOrDefault();
            if (curItem != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    taskSender.Text = curItem.TaskCreatorName;
                    taskTime.Text = curItem.LimitedTime;
                    taskDesc.Text = curItem.Description;

                    // 状态，0：表示未开始，1：表示已领取；2：其提交处理结果；3：审核通过结案
                    UpdateTaskState(curItem);
                }));
            }
        }

        /// <summary>
        /// Public and called on the UI thread, since it sets control visibility directly. It first
        /// resets all three status pairs to their off image, then turns on only the pair matching
        /// TaskStatus.
        /// </summary>
        public void UpdateTaskState(ProjectCircleRecord item)
        {
            taskRecieveImg.Visibility = Visibility.Visible;
            taskRecieveImgOn.Visibility = Visibility.Collapsed;
            taskOpenedImg.Visibility = Visibility.Visible;
            taskOpenedImgOn.Visibility = Visibility.Collapsed;
            taskConfirmImg.Visibility = Visibility.Visible;
            taskConfirmImgOn.Visibility = Visibility.Collapsed;
            // For example, "2" shows taskOpenedImgOn while the receive and confirm images stay
            // off. Any other status, such as "0" or null, leaves all three off.
            switch (item.TaskStatus)
            {
                case "1":
                    taskRecieveImg.Visibility = Visibility.Collapsed;
                    taskRecieveImgOn.Visibility = Visibility.Visible;
                    break;
                case "2":
                    taskOpenedImg.Visibility = Visibility.Collapsed;
                    taskOpenedImgOn.Visibility = Visibility.Visible;
                    break;
                case "3":
                    taskConfirmImg.Visibility = Visibility.Collapsed;
                    taskConfirmImgOn.Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
