using System.Windows;
using DaldaNex.YW;

namespace DaldaNex
{
    public class YWMessageBox
    {
        /// <summary>
        /// Shows a modal message on the UI thread; OK when the OK button is pressed, otherwise
        /// Cancel.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string msg, string title, YWMessageType type)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                ErrorHintWindow window = new ErrorHintWindow(title, msg, "");
                window.DisHintCancel = type != YWMessageType.singleok;
                return window.ShowDialog() == true ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
            });
        }
    }
}
