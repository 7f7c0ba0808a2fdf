/*
 * Read-only history view; the constructor turns operations off. The track button builds one text
 * line per flow record and picks the source by RecordType. Short flows are looked up by question
 * id, find-expert records by group id, and anything else by question flow. The lines are shown in
 * a HistoryTrackDialog, or a placeholder line when there are none.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DaldaNex.BaseClass;
using DaldaNex.Dialogs;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 历史问题：只读查看问题和消息，可查看流转轨迹
    /// </summary>
    public partial class ExpHistoryContentView : QuestionContentView
    {
        public ExpHistoryContentView()
        {
            InitializeComponent();
            IsOperateEnabled = false;
        }

        /// <summary>
        /// 流转轨迹：短流程、找专家、问题各有各的轨迹
        /// </summary>
        private void trackBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentRecord == null)
                return;
            List<string> lines = new List<string>();
            if (CurrentRecord.RecordType == (int)RecordType.ShortFlow)
            {
                // A null result is treated as an empty list.
                foreach (ShortProcessFlowLocus locus in HttpRequestHistoryLocus.Call.ShortProcessFlowLocus(Questionid) ?? new List<ShortProcessFlowLocus>())
                    lines.Add(locus.FLOW_TIME.ToString("yyyy-MM-dd HH:mm") + "  " + locus.PRE_HANDLER_NAME + " → " + locus.CUR_HANDLER_NAME + "  " + locus.REASON);
            }
            else if (CurrentRecord.RecordType == (int)RecordType.FindExpert)
            {
                // The group id is the part of the account before the first '@'. For example,
                // "abc@def" gives "abc", and a null account gives an empty string.
                string groupId = (CurrentAccount ?? string.Empty).Split('@')[0];
                foreach (FindExpertFlowLocus locus in HttpRequestHistoryLocus.Call.FindExpertFlowLocus(groupId) ?? new List<FindExpertFlowLocus>())
                    lines.Add(locus.ACCESS_TIME.ToString("yyyy-MM-dd HH:mm") + "  " + locus.NAME + "  " + locus.TYPE);
            }
            else
            {
                foreach (QuestionFlowLocus locus in HttpRequestHistoryLocus.Call.QuestionFlowLocus(Questionid) ?? new List<QuestionFlowLocus>())
                    lines.Add(locus.SWITCH_DATA.ToString("yyyy-MM-dd HH:mm") + "  " + locus.QUESTION_DISPATHER_NAME + " → " + locus.QUESTION_TO_NAME + "  " + locus.QUESTION_TO_DEPT_NAME + "  " + locus.REASON);
            }

            HistoryTrackDialog dialog = new HistoryTrackDialog();
            dialog.Owner = Global.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The placeholder is added after all sources are read, so the dialog always shows at
            // least one line.
            if (lines.Count == 0)
                lines.Add("暂无流转记录");
            foreach (string line in lines)
            {
                // Each line becomes a wrapping TextBlock in the dialog's panel.
                dialog.TrackPanel.Children.Add(new TextBlock() { Text = line, Margin = new Thickness(10, 4, 10, 4), TextWrapping = TextWrapping.Wrap });
            }
            dialog.ShowDialog();
        }
    }
}
