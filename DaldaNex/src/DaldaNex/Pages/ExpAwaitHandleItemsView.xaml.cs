/*
 * Await-handle list. Its only own logic is LoadRecords, which the base QuestionItemsView calls to
 * fetch the current user's records with GetQuestionsWaitCloseExpert.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 待处理列表：由本人处理、尚未办结的问题
    /// </summary>
    public partial class ExpAwaitHandleItemsView : QuestionItemsView
    {
        public ExpAwaitHandleItemsView()
        {
            InitializeComponent();
        }

        protected override async Task<List<MessageCenterRecord>> LoadRecords()
        {
            return await Global.HttpClient.GetQuestionsWaitCloseExpert(ConfigManager.CurrentUserName, "0", "1", "1000");
        }
    }
}
