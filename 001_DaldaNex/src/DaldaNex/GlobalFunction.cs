using System;
using System.Text;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class GlobalFunction
    {
        /// <summary>
        /// 问题操作类型在服务端的编码（与工单广播的操作码相同）；不是问题操作的为空
        /// </summary>
        public static string GetOperateType(YwOperationType type)
        {
            switch (type)
            {
                case YwOperationType.QDispath: return "1";   //转派
                case YwOperationType.QMark: return "2";      //标记已处理
                case YwOperationType.QGet: return "3";       //取单
                case YwOperationType.QRelay: return "4";     //转单
                case YwOperationType.QUrge: return "5";      //催单
                case YwOperationType.QApply: return "6";     //办结
                case YwOperationType.QReopen: return "8";    //重开
                case YwOperationType.QAbandon: return "9";   //撤单
                case YwOperationType.QReturn: return "10";   //退单
                case YwOperationType.QRead: return "11";     //传阅
                case YwOperationType.QTakeOver: return "12"; //取单交接
                case YwOperationType.QHandOver: return "13"; //交接转单
                case YwOperationType.QGetBack: return "14";  //取回
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 刷新在线专家列表 Global.ExpertsOnline
        /// </summary>
        public static async void UpdateExpertsOnlineState()
        {
            Global.ExpertsOnline = await Global.HttpClient.GetYwOnlineUsers();
        }

        /// <summary>
        /// Global.NickName 取登录返回的昵称
        /// </summary>
        public static void GetCurrentNickname()
        {
            Global.NickName = ConfigManager.CurrentNickName;
        }

        /// <summary>
        /// 主窗口抖动，在界面线程上同步执行
        /// </summary>
        public static void ShakeWindow()
        {
            Global.MainWindow.Dispatcher.Invoke(new Action(() => Global.MainWindow.Vibration()));
        }

        public static byte[] Utf8Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }
    }
}
