/*
 * Turns question-upgrade and reward notifications from Global.MessageHandler into unread markers:
 * the singleton subscribes in its constructor, and the handler routes the two event types. Each
 * path sets a persistent flag in ConfigManager, then makes the main page's notice dot and the
 * matching popup dot visible. Other event types are ignored.
 */
using System;
using System.Windows;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 问题更新/悬赏通知视图模型类
    /// </summary>
    public class QuestionUpdateRewardViewModel
    {
        /// <summary>
        /// Created eagerly when the type is first used, and that creation is what registers the
        /// message handler; Init has no body, so calling Call.Init() does nothing beyond forcing
        /// this creation.
        /// </summary>
        private static QuestionUpdateRewardViewModel instance = new QuestionUpdateRewardViewModel();

        public static QuestionUpdateRewardViewModel Call
        {
            get { return instance; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuestionUpdateRewardViewModel()
        {
            // Each constructed instance adds its own subscription, and no code here ever removes
            // it.
            Global.MessageHandler.MessageNotifyEvent += OnMessageNotifyEvent;
        }

        /// <summary>
        /// 消息通知处理方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageNotifyEvent(object sender, QuestionEventArgs e)
        {
            switch (e.Type)
            {
                case EventType.QuestionUpgrade:
                    // The event data is not forwarded; neither handler reads its EventArgs, so
                    // passing null has no effect.
                    Message_QuestionUpdateEvent(sender, null);
                    break;
                case EventType.QuestionReward:
                    Message_RewardEvent(sender, null);
                    break;
                default:
                    break;
            }
        }

        #region 新消息事件

        /// <summary>
        /// 收到新消息触发该事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Message_QuestionUpdateEvent(object sender, EventArgs e)
        {
            //标记问题更新事件
            if (!DaldaNex.Helper.ConfigManager.QuestionUpdateTag)
            {
                // Only the false-to-true change is written; a flag that is already set is left
                // alone.
                DaldaNex.Helper.ConfigManager.QuestionUpdateTag = true;
            }

            //显示新通知
            Global.MainPage.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Visibility changes are queued on the main page's dispatcher so they run on
                    // its UI thread, and each is applied only while the element is still
                    // collapsed.
                    if (Global.MainPage.Ell_Notice.Visibility == Visibility.Collapsed)
                    {
                        Global.MainPage.Ell_Notice.Visibility = Visibility.Visible;
                    }
                    if (Global.MainPage.popupControl.Ell_QuestionUpdate.Visibility == Visibility.Collapsed)
                    {
                        Global.MainPage.popupControl.Ell_QuestionUpdate.Visibility = Visibility.Visible;
                    }
                }));
        }

        #endregion

        #region 悬赏新消息事件

        /// <summary>
        /// 收到悬赏新消息触发该事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Message_RewardEvent(object sender, EventArgs e)
        {
            //标记悬赏事件
            if (!DaldaNex.Helper.ConfigManager.RewardTag)
            {
                DaldaNex.Helper.ConfigManager.RewardTag = true;
            }

            //显示新通知
            Global.MainPage.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Global.MainPage.Ell_Notice.Visibility == Visibility.Collapsed)
                    {
                        Global.MainPage.Ell_Notice.Visibility = Visibility.Visible;
                    }
                    if (Global.MainPage.popupControl.Ell_Reward.Visibility == Visibility.Collapsed)
                    {
                        Global.MainPage.popupControl.Ell_Reward.Visibility = Visibility.Visible;
                    }
                }));
        }

        #endregion
    }
}
