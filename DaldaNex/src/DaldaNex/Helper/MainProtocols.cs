namespace DaldaNex.Helper
{
    /// <summary>
    /// 与服务器端协商事件
    /// </summary>
    public class MainProtocols
    {

        #region 服务端反馈给客户端消息事件
        /// <summary>
        /// 服务端反馈给客户端消息
        /// </summary>
        public const string Server_FeedbackClientMessage = "server_feedback_client_msg@@@cymera-oncon@@@v1.0";

        /// <summary>
        /// 服务端反馈消息
        /// </summary>
        public const string Server_FeedbackMessage = "server_feedback_msg@@@cymera-oncon@@@v1.0";
        #endregion

        #region 客户端向服务端表明类别

        /// <summary>
        /// 传文件消息
        /// </summary>
        public const string M1_FileReceiveMessage = "m1_file_msg@@@cymera-oncon@@@v1.0";

        /// <summary>
        /// 内部聊天室消息
        /// </summary>
        public const string M1_ChatroomMessage = "m1_chatroom_msg@@@cymera-oncon@@@v1.0";

        /// <summary>
        /// 跳转任务消息
        /// </summary>
        public const string M1_ExtendMessage = "m1_extend_msg@@@cymera-oncon@@@v1.0";

        /// <summary>
        /// 反馈消息
        /// </summary>
        public const string M1_FeedbackMessage = "m1_feedback_msg@@@cymera-oncon@@@v1.0";
        #endregion

        #region 头字符串用于处理通知消息流程

        /// <summary>
        /// 短进程组
        /// </summary>
        public static string Prefix_ShortProcessGroup = "yiwen_0_";

        /// <summary>
        /// 问题组
        /// </summary>
        public static string Prefix_QuestionGroup = "yiwen_1_";

        /// <summary>
        /// 资质名单组
        /// </summary>
        public static string Prefix_FindExpertGroup = "yw_2_";

        /// <summary>
        /// 需求圈组
        /// </summary>
        public static string Prefix_RequirmentCircleGroup = "yiwen_4_";

        /// <summary>
        /// 项目圈组
        /// </summary>
        public static string Prefix_ProjectCircleGroup = "yiwen_5_";

        /// <summary>
        /// TopKM聊天组
        /// </summary>
        public static string Prefix_ChatGroup = "yiwen_6_";

        /// <summary>
        /// 个人业务项目组
        /// </summary>
        public static string Prefix_BusinessGroup = "yiwen_7_";

        #endregion
    }
}
