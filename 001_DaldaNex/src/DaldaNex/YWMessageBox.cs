using System.Windows;
using DaldaNex.YW;

namespace DaldaNex
{
    public class YWMessageBox
    {
        /// <summary>
        /// Shows a modal message on the UI thread. No caller reads the button pressed, so nothing
        /// is returned (and the HTTP calls that show it name no WinForms type).
        /// </summary>
        public static void Show(string msg, string title, YWMessageType type)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ErrorHintWindow window = new ErrorHintWindow(title, msg, "");
                window.DisHintCancel = type != YWMessageType.singleok;
                window.ShowDialog();
            });
        }
    }
}
