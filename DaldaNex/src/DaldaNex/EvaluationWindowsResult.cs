/*
 * Holds what the evaluation dialog reported. The defaults are no button, empty reason and cause
 * option, and solve type "1", which callers see if the window closed without OK or Cancel.
 */
using System.Windows;

namespace DaldaNex
{
    public class EvaluationWindowsResult
    {
        public MessageBoxResult result = MessageBoxResult.None;
        public string Reason { get; set; }
        public EvaluationWindowsResult() {
            result = MessageBoxResult.None;
            Reason = string.Empty;
            causeoption = string.Empty;
            SolveType = "1";
        }
        public string causeoption { get; set; }
        public string SolveType { get; set; }
    }
}
