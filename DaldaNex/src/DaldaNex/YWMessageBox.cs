/*
 * Shows a message in ErrorHintWindow on the UI thread; Dispatcher.Invoke blocks the calling
 * thread, whichever it is, until the window closes.
 */
using System.Windows;
using DaldaNex.YW;

namespace DaldaNex
{
    public class YWMessageBox
    {
        /// <summary>
        /// Shows a modal message on the UI thread.
        /// </summary>
        public static void Show(string msg, string title, YWMessageType type)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ErrorHintWindow window = new ErrorHintWindow(title, msg, "");
                // singleok hides the cancel button; the OK button keeps its XAML visibility.
                window.DisHintCancel = type != YWMessageType.singleok;
                window.ShowDialog();
            });
        }
    }
}
