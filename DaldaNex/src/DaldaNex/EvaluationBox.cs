/*
 * Wraps an EvaluationWindows dialog so callers get the user's answer as one
 * EvaluationWindowsResult. The constructor creates the window and subscribes to its OnOpDone
 * event. GetEvaluationResult then shows the window modally. When the user presses OK or Cancel,
 * the handler copies the button, reason text, cause option value and solve type into the shared
 * Result before the dialog returns. GetLevel reads the star radio buttons of the same window.
 */
using System;
using System.Windows;
using DaldaNex.Helper;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class EvaluationBox
    {
        /// <summary>
        /// Filled only by OnInputBoxDoneHandle; if the window closes without OK or Cancel, it keeps
        /// the defaults set by its constructor.
        /// </summary>
        private EvaluationWindowsResult Result;
        public EvaluationWindows EvalWindow { get; set; }

        public EvaluationBox(string title, string reason)
        {
            EvalWindow = new EvaluationWindows(title, reason);
            EvalWindow.OnOpDone += new OnTWInputBoxDoneHandle(OnInputBoxDoneHandle);
            Result = new EvaluationWindowsResult();
        }
        /// <summary>
        /// The window calls this on OK or Cancel before it closes, so Result is filled by the time
        /// ShowDialog returns.
        /// </summary>
        private void OnInputBoxDoneHandle(MessageBoxResult op_btn, string content, string secondlevelvalue, string solvetype)
        {
            Result.Reason = content;
            Result.result = op_btn;
            Result.causeoption = secondlevelvalue;
            Result.SolveType = solvetype;
        }

        /// <summary>
        /// Blocks until the dialog closes. If ShowDialog throws, the window is closed and the
        /// exception is dropped, so the caller still gets Result, possibly still at its defaults.
        /// </summary>
        public EvaluationWindowsResult GetEvaluationResult()
        {
            bool? result = false;
            try
            {
                result = EvalWindow.ShowDialog();
            }
            catch (Exception)
            {
                if (EvalWindow != null)
                {
                    EvalWindow.Close();
                }
            }
            return Result;
        }

        /// <summary>
        /// Checks chk_1 through chk_5 in order and returns the star value of the first checked one.
        /// For example, chk_3 checked gives ThreOStarValue; with none checked it returns
        /// FiveOStarValue.
        /// </summary>
        public string GetLevel()
        {
            string level = ConfigManager.FiveOStarValue;
            if (EvalWindow.chk_1.IsChecked == true)
            {
                level = ConfigManager.FiveOStarValue;
            }
            else if (EvalWindow.chk_2.IsChecked == true)
            {
                level = ConfigManager.FourOStarValue;
            }
            else if (EvalWindow.chk_3.IsChecked == true)
            {
                level = ConfigManager.ThreOStarValue;
            }
            else if (EvalWindow.chk_4.IsChecked == true)
            {
                level = ConfigManager.TwoOStarValue;
            }
            else if (EvalWindow.chk_5.IsChecked == true)
            {
                level = ConfigManager.OneOStarValue;
            }
            return level;
        }
    }
}
