/*
 * Static entry points that each build a WebBrowserDialog, set its title, icon and size, compose a
 * URL, and show the dialog with ShowDialog, which blocks until the dialog is closed. Search sends
 * the escaped search text and the city ID. The other three entry points share one login-token URL
 * and differ only in title, icon and main_type (1, 2 or 4). Each URL gets an extra pctype=0
 * parameter when ECUrl.IsDynamicUrl is set.
 */
using DaldaNex.BaseClass;
using static DaldaNex.BaseClass.Ywstaffroles;
using DaldaNex.Helper;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex.Dialogs
{
    public class WebBrowserHelper
    {
        #region Search
        public static void ShowSearchDialog(bool askQuestion, string searchText)
        {
            WebBrowserDialog dialog = new WebBrowserDialog();
            dialog.TitleText = "搜索";
            dialog.Icon = "./../Photo/icon/searchInfo.png";
            // A left of 0 centres the dialog horizontally, while top stays fixed at 120 and the
            // size at 700x500.
            dialog.InitDialogSize(0, 120, 700, 500);

            // A null search text becomes empty, and EscapeDataString percent-encodes reserved
            // characters, so "a&b" is sent as "a%26b" and does not split the query.
            string url = ECUrl.Invoke.UrlSearchForPc + "?context=" + Uri.EscapeDataString(searchText ?? string.Empty) + "&city=" + Call.CityID.ToString();
            if (ECUrl.IsDynamicUrl)
            {
                url += "&pctype=0";
            }

            dialog.InitContainer(url);
            if (askQuestion)
            {
                // The colours are applied before ShowDialog, so they are in place when the window
                // first appears.
                dialog.SetAskQustionBackground();
            }
            dialog.ShowDialog();
        }
        #endregion

        #region Upgrade & Reward
        /// <summary>
        /// A static field initialised once, before the class is first used, so later changes to
        /// ECUrl.Invoke.BaseUrl are not seen. It ends in "?", so the parameter string is appended
        /// directly.
        /// </summary>
        public static string UrlQuestionUpgradeReward = ECUrl.Invoke.BaseUrl + "/pelraraBusiness/npage/login/logintoken.jsp?";
        public static void ShowQuestionUpgradeDialog()
        {
            WebBrowserDialog dialog = new WebBrowserDialog();
            dialog.TitleText = "问题升级";
            dialog.Icon = "./../Photo/icon/upgrade38.png";
            // All zeros select the default work-area-based size, centred on screen.
            dialog.InitDialogSize(0, 0, 0, 0);

            // When the URL is dynamic, the password is sent as an MD5 digest in Base64; otherwise
            // it is sent as stored.
            string pwd = ECUrl.IsDynamicUrl ? MD5Security.Md5Base64(ConfigManager.CurrentPassword) : ConfigManager.CurrentPassword;
            // main_type=1 selects this page; the reward and edit dialogs use 2 and 4.
            string url = "phone=" + ConfigManager.CurrentUserName+"&pwd=" + pwd + "&main_type=1";
            if (ECUrl.IsDynamicUrl)
            {
                url += "&pctype=0";
            }
            string urlResult = UrlQuestionUpgradeReward + url;

            dialog.InitContainer(urlResult);
            dialog.ShowDialog();
        }

        public static void ShowRewardDialog()
        {
            WebBrowserDialog dialog = new WebBrowserDialog();
            dialog.TitleText = "悬赏榜";
            dialog.Icon = "./../Photo/icon/reward38.png";
            dialog.InitDialogSize(0, 0, 0, 0);

            string pwd = ECUrl.IsDynamicUrl ? MD5Security.Md5Base64(ConfigManager.CurrentPassword) : ConfigManager.CurrentPassword;
            string url = "phone=" + ConfigManager.CurrentUserName + "&pwd=" + pwd + "&main_type=2";
            if (ECUrl.IsDynamicUrl)
            {
                url += "&pctype=0";
            }
            string urlResult = UrlQuestionUpgradeReward + url;

            dialog.InitContainer(urlResult);
            dialog.ShowDialog();
        }

        public static void ShowQuestionEditDialog()
        {
            WebBrowserDialog dialog = new WebBrowserDialog();
            dialog.TitleText = "知识采编";
            dialog.Icon = "./../Photo/icon/editing38.png";
            dialog.InitDialogSize(0, 0, 0, 0);

            string pwd = ECUrl.IsDynamicUrl ? MD5Security.Md5Base64(ConfigManager.CurrentPassword) : ConfigManager.CurrentPassword;
            string url = "phone=" + ConfigManager.CurrentUserName + "&pwd=" + pwd + "&main_type=4";
            if (ECUrl.IsDynamicUrl)
            {
                url += "&pctype=0";
            }
            string urlResult = UrlQuestionUpgradeReward + url;

            dialog.InitContainer(urlResult);
            dialog.ShowDialog();
        }
        #endregion
    }
}
