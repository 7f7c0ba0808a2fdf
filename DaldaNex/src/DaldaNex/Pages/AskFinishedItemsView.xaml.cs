using System.Collections.Generic;
using System.Threading.Tasks;
using DaldaNex.Helper;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 提问端已办结列表；第一次显示时加载
    /// </summary>
    public partial class AskFinishedItemsView : QuestionItemsView
    {
        public AskFinishedItemsView()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                if (MessageCenterList.Count == 0)
                {
                    InitMessage();
                }
            };
        }

        /// <summary>
        /// 已办结的状态大于 DeskTopQueryStatusIndex.leave，按 qry_type "2" 查询
        /// </summary>
        protected override async Task<List<MessageCenterRecord>> LoadRecords()
        {
            return await Global.HttpClient.YwSyncQuestionList(ConfigManager.CurrentUserName, "3");
        }

        protected override void ShowRecord(MessageCenterRecord record)
        {
            Global.MainPageTW.YwChatWithBody_Ask(record);
        }
    }
}
