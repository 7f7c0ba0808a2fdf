/*
 * Turns server messages into popup notifications on the desktop, with at most one popup tracked in
 * messageNotify. The singleton subscribes in its constructor to Global.MessageHandler and to the
 * main window's Closing, so Application.Current.MainWindow must exist when Call is first used.
 * Each event is posted to the UI dispatcher and handled by its type. Quote, material, task and
 * assignment notices open a popup only when none is open. A bulletin replaces any open popup, or
 * opens the important-bulletin window instead. When a popup closes, messageNotify is cleared, and
 * the bulletin list refreshes if a bulletin popup closed without a click.
 */
using DaldaNex.Dialogs;
using DaldaNex.Helper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace DaldaNex.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private static MainViewModel instance;
        public static MainViewModel Call
        {
            get
            {
                if (instance == null)
                {
                    instance = new MainViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// 通知提示框
        /// </summary>
        private MessageNotify messageNotify;

        /// <summary>
        /// Fires every 15 seconds while running, and each tick shows a quote-check popup with fixed
        /// text.
        /// </summary>
        private DispatcherTimer testTimer = new DispatcherTimer();

        public bool LoginState
        {
            get;
            set;
        }

        public bool IsAutoStartService
        {
            get;
            set;
        }

        #region constructor
        public MainViewModel()
        {
            Global.MessageHandler.MessageNotifyEvent += MessageHandler_MessageNotifyEvent;
            this.testTimer.Interval = TimeSpan.FromSeconds(15);
            this.testTimer.Tick += testTimer_Tick;
            // Throws if no main window exists yet.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        private void testTimer_Tick(object sender, EventArgs e)
        {
            this.HandleQuoteCheckNotify("测试");
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (this.messageNotify != null)
            {
                // Closes the popup together with the main window.
                this.messageNotify.Close();
                this.messageNotify = null;
            }
        }
        #endregion

        #region delegate
        private void messageNotify_Closed(object sender, EventArgs e)
        {
            if (this.messageNotify != null)
            {
                // Unsubscribes so the closed popup no longer holds this handler.
                this.messageNotify.Closed -= messageNotify_Closed;
            }
            this.messageNotify = null;

            // False means a bulletin popup closed without a click; resetting to null refreshes
            // only once. True (clicked) or null (no bulletin) skips the refresh.
            if (this.isBulletinClicked == false)
            {
                this.isBulletinClicked = null;
                //更新公告通知已阅状态
                FirstPageViewModel.Call.RefreshBulletinlist();
            }

        }

        private void MessageHandler_MessageNotifyEvent(object sender, QuestionEventArgs e)
        {
            // Without an Application there is no dispatcher to post to, so the event is dropped.
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Event types not listed here are ignored.
                if (e.Type == EventType.AssigntoProfession)
                {
                    this.HandleAssignToProfessionNotify(e.Description);
                }
                else if (e.Type == EventType.PublishBulletin)
                {
                    this.HandlePublishBulletinNotify(e.Description);
                }
                else if (e.Type == EventType.TaskBanjie)
                {
                    this.HandleTaskBanjieNotify(e.Description);
                }
                else if (e.Type == EventType.QuoteCheck || e.Type == EventType.MaterialApply)
                {
                    this.HandleQuoteCheckNotify(e.Description);
                }

            }));
        }
        #endregion
        #region 通知对话框
        /// <summary>
        /// 报价审核与材料信息审核通知
        /// </summary>
        /// <param name="content"></param>
        private void HandleQuoteCheckNotify(string content)
        {
            // While a popup is open, the new notice is dropped, not queued.
            if (this.messageNotify == null)
            {
                this.messageNotify = new MessageNotify();
                this.messageNotify.Closed += messageNotify_Closed;
                this.messageNotify.ContentText = content;
                this.messageNotify.Show();
            }

        }

        /// <summary>
        /// 任务办结通知
        /// </summary>
        /// <param name="content"></param>
        private void HandleTaskBanjieNotify(string content)
        {
            if (this.messageNotify == null)
            {
                this.messageNotify = new MessageNotify();
                this.messageNotify.Closed += messageNotify_Closed;
                this.messageNotify.ContentText = content;
                this.messageNotify.Show();
            }

        }

        private void HandleAssignToProfessionNotify(string content)
        {
            if (this.messageNotify == null)
            {
                this.messageNotify = new MessageNotify();
                // This popup is sized 350 by 200.
                this.messageNotify.Width = 350;
                this.messageNotify.Height = 200;
                this.messageNotify.Closed += messageNotify_Closed;
                this.messageNotify.ContentText = content;
                this.messageNotify.Show();
            }
        }

        /// <summary>
        /// 是否点击公告提示
        /// </summary>
        private bool? isBulletinClicked = null;
        /// <summary>
        /// 公告通知
        /// </summary>
        /// <param name="content"></param>
        private void HandlePublishBulletinNotify(string content)
        {

            // Expects "id###text" or "id###text###flag"; a missing marker or an empty id (index 0)
            // is rejected. For "A###Hi###1": id "A", remainStr "Hi###1", subContent "Hi", flag
            // "1".
            if (string.IsNullOrEmpty(content) || (content.IndexOf("###") <= 0))
            {
                return;
            }
            string flag = string.Empty;
            string id = string.Empty;
            string subContent = string.Empty;
            int index = content.IndexOf("###");
            id = content.Substring(0, index);
            //截取剩余字符
            string remainStr = content.Substring(index + 3);
            // A remainder that starts with "###" has index 0 and is kept whole as text.
            if (remainStr.IndexOf("###") > 0)
            {
                int idx = remainStr.IndexOf("###");
                subContent = remainStr.Substring(0, idx);
                flag = remainStr.Substring(idx + 3);
            }
            else
            {
                subContent = remainStr;
            }

            // Flag "1" opens the important-bulletin window and leaves any open popup alone.
            if (!string.IsNullOrEmpty(flag) && flag.Equals("1"))//显示置顶公告
            {
                BulletinData data = new BulletinData();
                data.Id = id;
                FirstPageViewModel.Call.ShowImportantBulletinWin(data);
            }
            else//显示通知提示框
            {
                if (this.messageNotify != null)
                {
                    // Closing raises Closed, so messageNotify_Closed may refresh the bulletin list
                    // for an earlier bulletin nobody clicked.
                    this.messageNotify.Close();
                    this.messageNotify = null;
                }
                if (this.messageNotify == null)
                {
                    this.messageNotify = new MessageNotify();
                    this.messageNotify.Closed += messageNotify_Closed;
                    this.messageNotify.ContentText = subContent;
                    this.messageNotify.CanClicked = true;

                    // The flag is set to true before Close so the Closed handler skips the
                    // refresh.
                    this.messageNotify.OwnerCallback = (new Action(() =>
                    {
                        //公告点击过
                        this.isBulletinClicked = true;
                        messageNotify.Close();
                        if (Global.MainWindow != null)
                        {
                            if (Global.MainWindow.WindowState == WindowState.Minimized)
                            {
                                Global.MainWindow.WindowState = WindowState.Normal;
                            }
                            //置前
                            IntPtr mainIntPtr = new System.Windows.Interop.WindowInteropHelper(Global.MainWindow).Handle;
                            // Uses the native call together with Activate to bring the restored
                            // main window to the front.
                            NativeMethods.BringWindowToTop(mainIntPtr);
                            Global.MainWindow.Activate();


                        }
                        FirstPageViewModel.Call.GotoBulletinDetail(id);
                    }));

                    // Marks this bulletin as not yet clicked, so closing it without a click
                    // refreshes the list.
                    this.isBulletinClicked = false;

                    messageNotify.Show();
                }
            }
        }
        #endregion
    }



}
