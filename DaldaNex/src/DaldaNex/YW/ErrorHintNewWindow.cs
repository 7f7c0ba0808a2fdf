using System.Windows;

namespace DaldaNex.YW
{
    public class ErrorHintNewWindow
    {
        /// <summary>
        /// Shows a modal hint on the UI thread. A button whose text is empty is not shown. Returns
        /// the text of the button pressed; closing the window counts as the cancel button.
        /// </summary>
        public static string ShowHint(string title, string okText, string cancelText, string msg)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                ErrorHintWindow window = new ErrorHintWindow(title, msg, "");
                window.okButton.Content = okText;
                window.cancelButton.Content = cancelText;
                window.DisHintOK = !string.IsNullOrEmpty(okText);
                window.DisHintCancel = !string.IsNullOrEmpty(cancelText);
                return window.ShowDialog() == true ? okText : cancelText;
            });
        }
    }
}
