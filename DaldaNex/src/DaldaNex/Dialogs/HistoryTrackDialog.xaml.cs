/*
 * A window whose code only runs the generated initialisation; all its content comes from its
 * markup and from callers.
 */
using System.Windows;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// 承载一个控件的对话框（控件放入 TrackPanel）
    /// </summary>
    public partial class HistoryTrackDialog : Window
    {
        public HistoryTrackDialog()
        {
            InitializeComponent();
        }
    }
}
