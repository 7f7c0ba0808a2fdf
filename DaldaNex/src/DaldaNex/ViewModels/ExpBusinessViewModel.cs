/*
 * Singleton list of business orders for the handling side, switched between awaiting and handled
 * orders by CurrentBussiView. The constructor subscribes to business system and chat messages when
 * the static instance is built.
 */
using DaldaNex.DataModel;

namespace DaldaNex.ViewModels
{
    /// <summary>
    /// 处理方商机单：待处理/已处理列表，登录后加载。
    /// </summary>
    public class ExpBusinessViewModel : BusinessListViewModelBase
    {
        private static ExpBusinessViewModel instance = new ExpBusinessViewModel();
        public static ExpBusinessViewModel Call
        {
            get { return instance; }
        }

        public ExpBusinessViewModel()
        {
            Global.MessageHandler.ExpBusinessSystemMessageEvent += OnBusinessSystemMessage;
            Global.MessageHandler.ExpBusinessChatMessageEvent += OnBusinessChatMessage;
        }

        /// <summary>
        /// 当前列表类型
        /// </summary>
        public ExpBusinessListType CurrentBussiView { get; set; } = ExpBusinessListType.AwaitHandle;

        protected override string ListStatus
        {
            // The list status is the numeric value of CurrentBussiView, written as a string.
            get { return ((int)CurrentBussiView).ToString(); }
        }

        protected override bool IsInCurrentView(BusinessInfo business)
        {
            // An order belongs to the view when its handled flag matches it: IsHandled "1" shows
            // only under Handled, and any other value only under AwaitHandle.
            return (business.IsHandled == "1") == (CurrentBussiView == ExpBusinessListType.Handled);
        }
    }
}
