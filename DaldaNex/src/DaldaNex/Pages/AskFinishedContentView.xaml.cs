namespace DaldaNex.Pages
{
    /// <summary>
    /// 提问端已办结问题：查看问题和消息，可继续留言
    /// </summary>
    public partial class AskFinishedContentView : QuestionContentView
    {
        public AskFinishedContentView()
        {
            InitializeComponent();
        }
    }
}
