/*
 * Await-taken list. The base QuestionItemsView calls LoadRecords, which fetches the records with
 * QueryStaffConsultList using fixed string arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DaldaNex.Pages
{
    /// <summary>
    /// 待接单列表：可以抢的问题
    /// </summary>
    public partial class ExpAwaitTakenItemsView : QuestionItemsView
    {
        public ExpAwaitTakenItemsView()
        {
            InitializeComponent();
        }

        protected override async Task<List<MessageCenterRecord>> LoadRecords()
        {
            return await Global.HttpClient.QueryStaffConsultList("1", "0", "1", "300");
        }
    }
}
