using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 历史（已结束）列表：按关键字和时间段搜索历史问题，选中后可查看流转轨迹
    /// </summary>
    public partial class ExpHistoryItemsView : QuestionItemsView
    {
        public ExpHistoryItemsView()
        {
            InitializeComponent();
            // The search covers the last month unless the user picks other dates.
            sDatePicker.SelectedDate = DateTime.Now.Date.AddMonths(-1);
            eDatePicker.SelectedDate = DateTime.Now.Date;
        }

        protected override async Task<List<MessageCenterRecord>> LoadRecords()
        {
            // The list also loads from pool threads, so the pickers and the search box are read on
            // the view's dispatcher.
            DateTime start = DateTime.MinValue, end = DateTime.MinValue;
            string keyWords = "";
            bool inRange = await this.Dispatcher.InvokeAsync(() =>
            {
                start = sDatePicker.SelectedDate ?? DateTime.Now.Date.AddMonths(-1);
                end = eDatePicker.SelectedDate ?? DateTime.Now.Date;
                keyWords = searchText.Text.Trim();
                if (start > end)
                {
                    MyMessageBox.Show("您选择的时间范围不正确，起始时间不能晚于结束时间!", "", "");
                    return false;
                }
                return true;
            });
            if (!inRange)
                return null;
            HistoryQueryResulet result = await Global.HttpClient.QueryHistory(keyWords, true,
                start.ToString("yyyy-MM-dd 00:00:00"), end.ToString("yyyy-MM-dd 23:59:59"), "", "", "1", "100");
            return result != null ? result.MessageCenterList : null;
        }
    }
}
