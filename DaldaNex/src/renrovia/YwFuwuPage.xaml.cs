/*
 * Drives the service page. It shows or hides the dispatcher and award tabs by the current staff
 * role, and it steps through per-month satisfaction figures, where month 0 means the whole year.
 * It also builds the hand-over and take-over selector controls when their tabs are chosen.
 * Satisfaction data moves in two stages: get_all_satisfaction downloads each month's user,
 * department and district figures over HTTP into the local SQLite store, and ShowSatisfaction
 * later reads only from that store. Until a download has filled the store, the display falls back
 * to its no-rating text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using log4net;
using Newtonsoft.Json;
using System.Diagnostics;

namespace DaldaNex
{
    /// <summary>
    /// YwFuwuPage.xaml 的交互逻辑
    /// </summary>
    public partial class YwFuwuPage : System.Windows.Controls.Page
    {
        private int CurrentMonth; //当前月份
        /// <summary>
        /// 0 selects the whole current year, and 1 to CurrentMonth select a month of that year. The
        /// field starts at 0, so the first load shows the year.
        /// </summary>
        private int ShowMonth; //要显示的月份

        public YwFuwuPage()
        {
            this.InitializeComponent();
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (BaseClass.Ywstaffroles.Call.is_dispatcher())
            {
                Tab1.Visibility = Visibility.Visible;
                BBHyperGrid.Visibility = Visibility.Visible;
            }
            else
            {
                Tab1.Visibility = Visibility.Collapsed;
                BBHyperGrid.Visibility = Visibility.Collapsed;
            }
            if (BaseClass.Ywstaffroles.Call.HasAuthority == "1")
            {
                tab_XZ.Visibility = Visibility.Visible;
            }
            else
            {
                tab_XZ.Visibility = Visibility.Collapsed;
            }

            DateTime dt = DateTime.Now;
            StringBuilder curMonth = new StringBuilder(dt.Month.ToString());
            // Left-pads the month to two digits and parses it back, so CurrentMonth equals the
            // plain month number. For example, 5 becomes "05" and then 5.
            curMonth = curMonth.Insert(0, "0", 2 - curMonth.Length);
            CurrentMonth = Convert.ToInt32(curMonth.ToString());//当前月份
            // ShowMonth is still 0 here on first load, so the yearly totals are displayed.
            GetMonthName(ShowMonth);

            // Asks the server for the address of the count-statistics report. Its result is not
            // used in this method.
            Global.HttpClient.GetStatisticalChartURL(Helper.ConfigManager.CurrentUserName); //获取数量统计的报表地址
        }

        private void qsearch_Clicked_1(object sender)
        {
            MyMessageBox.Show("搜索功能尚未完成，敬请期待！！！", "", "");
        }

        /// <summary>
        /// 向右
        /// </summary>
        private void rightBtn_Clicked_1(object sender)
        {
            // Steps forward through the cycle 0, 1, …, CurrentMonth and wraps back to 0. With
            // CurrentMonth 3, repeated clicks give 1, 2, 3, 0, 1.
            if (ShowMonth == CurrentMonth)
            {
                ShowMonth = 0;
                GetMonthName(ShowMonth);
                return;
            }
            else if (ShowMonth == 0)
            {
                ShowMonth = 1;
                GetMonthName(ShowMonth);
                return;
            }
            else
            {
                ShowMonth++;
                GetMonthName(ShowMonth);
                return;
            }            
        }

        /// <summary>
        /// 向左
        /// </summary>
        private void leftBtn_Clicked_1(object sender)
        {
            // Steps backward through the same cycle: from 0 it jumps to CurrentMonth and from 1 it
            // goes to 0. With CurrentMonth 3, repeated clicks from 0 give 3, 2, 1, 0.
            if (ShowMonth == 1)
            {
                ShowMonth = 0;
                GetMonthName(ShowMonth);
                return;
            }
            else if (ShowMonth == 0)
            {
                ShowMonth = CurrentMonth;
                GetMonthName(ShowMonth);
                return;
            }
            else
            {
                ShowMonth--;
                GetMonthName(ShowMonth);
                return;
            }             
        }

        /// <summary>
        /// 我要服务
        /// </summary>
        private void Tab1_Clicked_1(object sender, RoutedEventArgs e)
        {
            // The server-state change is queued on the page's dispatcher rather than run inline,
            // so it executes after the current click handling returns.
            Dispatcher.BeginInvoke(new ThreadDelegate(delegate()
            {
                Global.SetServerState();
            }),null);
        }

        /// <summary>
        /// 交接取单(取单到我这里, 交接一下) - 类似已接, 用户级别 (服务过程中, 可取单, 一个人能接私人和专家提问)
        /// </summary>
        private void Tab2_Clicked_1(object sender, RoutedEventArgs e)
        {
            // A null QuestionIds opens the dialog without preselected questions; the operation
            // type tells it to take orders over.
            YwSelectMemberWindow ctrl = new YwSelectMemberWindow(); 
            ctrl.QuestionIds = null;
            ctrl.Operate_Type = YwOperationType.QTakeOver;
            ctrl.Title = "交接取单";
            ctrl.ShowDialog();
        }


        static ThreadDelegate bbo;

        /// <summary>
        /// 交接转单(自己手工处理了一遍, 一般不够熟练, 转回原组或转到其它组, 和启用定单的区别是, 后者定单放到原组的未转派页面) - 专家(或组长?)级别
        /// </summary>
        private void Tab3_Clicked_1(object sender, RoutedEventArgs e)
        {
            YwSelectMemberWindow ctrl = new YwSelectMemberWindow();
            ctrl.QuestionIds = null;
            ctrl.Operate_Type = YwOperationType.QHandOver;
            ctrl.Title = "交接转单";
            // The handler must be attached before ShowDialog, because ShowDialog blocks until the
            // dialog closes and a later subscription would miss the completion event.
            ctrl.OnYwQuestionOpDone += new OnYwQuestionOpDoneHandle(OnYwQuestionZuanPaiDone);
            ctrl.ShowDialog();
        }

        private void OnYwQuestionZuanPaiDone(MessageCenterRecord question_info, BaseClass.YwQuestionOpResult result, List<string> des = null, bool is_depart = false, bool iscircle = false)
        {
        }

        public void aoto_start_service()
        {
            // Reuses the Tab1 handler with null arguments, which is possible because that handler
            // reads neither of them.
            Tab1_Clicked_1(null, null);
        }

        private void get_all_satisfaction()
        {
            int current_month = DateTime.Today.Month;
            YwSatisfaction sd = null;
            // Covers January through the current month of this year. In March, i = 1 gives
            // AddMonths(-2), so the key is the "yyyy-01" month string for January.
            for (int i = 1; i <= current_month; i++)
            {
                string month = DateTime.Today.AddMonths(i - current_month).ToString("yyyy-MM");
                // Each month is fetched three times, once for each scope (user, department,
                // district), and every result is stored under the same "yyyy-MM" key that
                // ShowSatisfaction later looks up.
                sd = Global.HttpClient.YwGetSatisfactionByMonth(Helper.ConfigManager.CurrentUserName,
                    month, YwSatisfaction_type.user);
                Global.SQLiteClient.YwSatisfactionAdd(sd, month);

                sd = Global.HttpClient.YwGetSatisfactionByMonth(Helper.ConfigManager.CurrentUserName,
                    month, YwSatisfaction_type.depart);
                Global.SQLiteClient.YwSatisfactionAdd(sd, month);

                sd = Global.HttpClient.YwGetSatisfactionByMonth(Helper.ConfigManager.CurrentUserName,
                    month, YwSatisfaction_type.district);
                Global.SQLiteClient.YwSatisfactionAdd(sd, month);
            }
        }

        private void get_all_satisfaction_from_db()
        {
            int current_month = DateTime.Today.Month;
            string month;
            for (int i = 1; i <= current_month; i++)
            {
                month = DateTime.Today.AddMonths(i - current_month).ToString("yyyy-MM");
                YwSatisfaction sd = Global.SQLiteClient.YwSatisfactionGetByMonth(Helper.ConfigManager.CurrentUserName,
                    month, YwSatisfaction_type.user);

                sd = Global.SQLiteClient.YwSatisfactionGetByMonth(Helper.ConfigManager.CurrentUserName,
                    month, YwSatisfaction_type.depart);

                sd = Global.SQLiteClient.YwSatisfactionGetByMonth(Helper.ConfigManager.CurrentUserName,
                    month, YwSatisfaction_type.district);
            }

            YwSatisfaction sd2 = Global.SQLiteClient.YwSatisfactionGetByYear(Helper.ConfigManager.CurrentUserName,
                DateTime.Today.Year.ToString(), YwSatisfaction_type.user);

            sd2 = Global.SQLiteClient.YwSatisfactionGetByYear(Helper.ConfigManager.CurrentUserName,
                DateTime.Today.Year.ToString(), YwSatisfaction_type.depart);

            sd2 = Global.SQLiteClient.YwSatisfactionGetByYear(Helper.ConfigManager.CurrentUserName,
                DateTime.Today.Year.ToString(), YwSatisfaction_type.district);
        }

        private void get_satisfation(object sender, MouseButtonEventArgs e)
        {
            // Refreshes the display after the download so the month currently shown reflects the
            // newly stored figures.
            get_all_satisfaction();
            GetMonthName(ShowMonth);
        }

        /// <summary>
        /// 根据月份icon右移
        /// </summary>
        /// <param name="month"></param>
        private void GetMonthName(int month)
        {
            string strMonth = string.Empty;
            switch (month)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    break;
                case 8:
                    break;
                case 9:
                    break;
                case 10:
                    break;
                case 11:
                    break;
                case 12:
                    break;
            }
            // Every month value, including ones outside 0–12, ends in ShowSatisfaction.
            ShowSatisfaction(month);
        }

        /// <summary>
        /// 显示本人某月（0 为全年）的满意度评价统计，取本地库中 get_all_satisfaction 存下的数据
        /// </summary>
        private void ShowSatisfaction(int month)
        {
            YwSatisfaction sd;
            // Month 0 reads the yearly user total, and any other value reads that month of the
            // current year.
            if (month == 0)
            {
                monthText.Text = DateTime.Today.Year + "年";
                sd = Global.SQLiteClient.YwSatisfactionGetByYear(Helper.ConfigManager.CurrentUserName,
                    DateTime.Today.Year.ToString(), YwSatisfaction_type.user);
            }
            else
            {
                monthText.Text = month + "月";
                // Builds the same "yyyy-MM" key used when storing; month 4 becomes the current
                // year followed by "-04".
                sd = Global.SQLiteClient.YwSatisfactionGetByMonth(Helper.ConfigManager.CurrentUserName,
                    DateTime.Today.Year + "-" + month.ToString("00"), YwSatisfaction_type.user);
            }
            // A missing record shows "暂无评价" instead of five zero counts.
            satisfactionText.Text = sd == null ? "暂无评价" : string.Format("很满意 {0}  满意 {1}  一般 {2}  不满意 {3}  很不满意 {4}",
                sd.very_satisfied, sd.satisfied, sd.general, sd.dissatisfied, sd.very_dissatisfied);
        }

        /// <summary>
        /// 点击查看明细报表
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The user name is escaped for the query string, and a null name is sent as an
                // empty value.
                string strBB = BaseClass.ECUrl.Http + Helper.ConfigManager.HttpServerHost + ":" + Helper.ConfigManager.HttpServerPort + "//ms/er/static/html/report_login.html?phone_no="
                   + Uri.EscapeDataString(Helper.ConfigManager.CurrentUserName ?? string.Empty);
                Process.Start(strBB);
            }
            catch (Exception ex)
            {
                // Failures to build the URL or launch the browser are logged here and not
                // rethrown, so the click never propagates an exception.
                Global.Log.Error("点击查看明细报表错误，原因：" + ex.Message);
            }
        }

        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside the tabs, so only events
            // raised by a TabControl itself are handled.
            if (e.Source is System.Windows.Controls.TabControl)
            {
                if (FuwuTab.SelectedIndex == 0)
                {
                }
                else if (FuwuTab.SelectedIndex == 1)
                {
                    // Each time this tab is selected, a new selector replaces the tab's previous
                    // content, so any state the previous selector held is discarded.
                    YwSelectMember select = new YwSelectMember();
                    select.Name = "ctrl_QTakeOver";
                    select.OperateType = YwOperationType.QTakeOver;
                    this.tab_Take.Content = select;
                }
                else if (FuwuTab.SelectedIndex == 2)
                {
                    // Index 2 is the hand-over tab; its selector is rebuilt each time the tab is
                    // selected, in the same way as index 1.
                    YwSelectMember select = new YwSelectMember();
                    select.Name = "ctrl_QHandOver";
                    select.OperateType = YwOperationType.QHandOver;
                    this.tab_Transfer.Content = select;
                }
                else if (FuwuTab.SelectedIndex == 3)
                {
                }
                else if (FuwuTab.SelectedIndex == 4)
                {
                    // Index 4 is the award tab, which Page_Loaded_1 shows only when HasAuthority
                    // is "1".
                    YwSelectMember select = new YwSelectMember();
                    select.Name = "ctrl_AwardMedal";
                    select.OperateType = YwOperationType.AwardMedal;
                    this.tab_XZ.Content = select;
                }
            }
        }
    }
}
