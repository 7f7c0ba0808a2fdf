/*
 * Wraps a modal input window and hands the caller one result object holding the button pressed and
 * the text typed. The constructor builds the window and subscribes to its done event, whose
 * handler copies the button and text into the shared result. GetInputText shows the window modally
 * and then returns that result. IsRational and GetQuestionTypeID read controls and fields on the
 * same window, so they are meaningful only after GetInputText returns.
 */
using System;
using System.Windows;

namespace DaldaNex
{
    //输入框的处理结果
    public class MyMessageInputBoxResult
    {
        public MessageBoxResult result;

        public MyMessageInputBoxResult()
        {
            // None stays in place when the window closes without going through OK or Cancel, for
            // example via the close image.
            result = MessageBoxResult.None;
            this.input_text = String.Empty;
        }
        
        //用户输入的文字
        public String input_text { get; set; }
    }

    //弹出输入框
    public class MyInputMessageBox
    {
        private MyMessageInputBoxWindows boxWindow;
        private MyMessageInputBoxResult input_ret;

        public MyInputMessageBox(string title, string reason,string opttype="")
        {
            this.boxWindow = new MyMessageInputBoxWindows(title, reason, opttype);

            // The handler must be attached before ShowDialog, because it is the only thing that
            // fills input_ret.
            this.boxWindow.OnOpDone += OnInputBoxDoneHandle;

            this.input_ret = new MyMessageInputBoxResult();
        }

        private void OnInputBoxDoneHandle(MessageBoxResult op_btn, String content)
        {
            this.input_ret.input_text = content;
            this.input_ret.result = op_btn;
        }

        public MyMessageInputBoxResult GetInputText()
        {
            try
            {
                bool? res = this.boxWindow.ShowDialog();
            }
            catch(Exception ex)
            {
                if (this.boxWindow != null)
                {
                    this.boxWindow.Close();
                }

                // After a failure the error is logged and the method still returns input_ret,
                // which holds whatever it had before the failure.
                Global.Log.Error("show my message box failed,the reason is:" + ex.Message.ToString());                

            }

            return this.input_ret;
        }

        public bool IsRational()
        {
            if (this.boxWindow.rb_hl.IsChecked.Value)
            {
                return true;
            }
            return false;
        }

        public string GetQuestionTypeID()
        {
            return this.boxWindow.QustionTypeID;
        }
        
    }
}
