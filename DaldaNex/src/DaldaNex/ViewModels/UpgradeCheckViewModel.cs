using System;
using System.Threading.Tasks;
using System.Windows;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 程序升级检查：登录后检查新版本；收到强制升级或回滚消息时打开升级窗口
    /// </summary>
    public class UpgradeCheckViewModel
    {
        private static UpgradeCheckViewModel instance = new UpgradeCheckViewModel();

        public static UpgradeCheckViewModel Call
        {
            get { return instance; }
        }

        public UpgradeCheckViewModel()
        {
            // Raised for the IM control message type=1004 subtype=3: with EventArgs for a forced
            // upgrade, with null for a rollback.
            Global.MessageHandler.ForceUpdateEvent += OnForceUpdate;
        }

        /// <summary>
        /// Asks the server for the current version and opens the update window when it is newer.
        /// A failed check is only logged, so the login goes on.
        /// </summary>
        public async Task CheckUpdate(string account)
        {
            try
            {
                MyHttpClient.UpdateCheckedEventArgs arg = await Global.HttpClient.CheckUpdate();
                Global.Log.Info("检查更新: " + account + " 服务器版本 " + arg.UpdateVersion);
                if (arg.isUpdate > 0)
                {
                    ShowUpdateWindow(arg, arg.IsForced, false);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("check update failed, the reason is:" + ex.Message);
            }
        }

        private async void OnForceUpdate(object sender, EventArgs e)
        {
            try
            {
                MyHttpClient.UpdateCheckedEventArgs arg = await Global.HttpClient.CheckUpdate();
                // The server names the version to install, newer for an upgrade, older for a
                // rollback; nothing is done when it is the running one.
                if (arg.isUpdate != 0)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => ShowUpdateWindow(arg, true, e == null)));
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("force update failed, the reason is:" + ex.Message);
            }
        }

        private void ShowUpdateWindow(MyHttpClient.UpdateCheckedEventArgs arg, bool isForce, bool isRollback)
        {
            UpdateWindow dlg = new UpdateWindow()
            {
                Url = arg.url,
                Version = arg.UpdateVersion,
                Desc = arg.UpdateDesc,
                IsForce = isForce,
                IsRollback = isRollback,
            };
            dlg.ShowDialog();
        }
    }
}
