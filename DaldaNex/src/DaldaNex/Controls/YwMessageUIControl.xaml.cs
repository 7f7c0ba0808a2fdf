/*
 * A list row for one consultation record. On its first Loaded event it shows or hides its warning
 * panel, checkbox and status or last-message elements, based on Global.YwPageType and
 * Global.SysVersion. A mouse press passes the bound YwQuestion record to the expert-side or
 * asking-side main page. The dependency properties are filled from outside the control: the click
 * path uses YwQuestionId only as a guard and YwQuestion as the payload. Checkbox clicks are passed
 * to Global.OnListCheckBoxClick with this control as the sender.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;

namespace DaldaNex.Controls
{
    /// <summary>
    /// YwMessageUIControl.xaml 的交互逻辑
    /// </summary>
    public partial class YwMessageUIControl : UserControl
    {
        /// <summary>
        /// Errors from InitializeComponent or from wiring the handlers are logged and not rethrown,
        /// so an instance can exist without its Loaded and MouseDown handlers attached.
        /// </summary>
        public YwMessageUIControl()
        {
            try
            {
                InitializeComponent();

                this.Loaded += Self_Loaded;
                this.MouseDown += Self_MouseDown;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not its stack trace.
                Global.Log.Error("init YwMessageUIControl component failed,the reason is:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// 待处理、待办结、咨询中、已完成代办描述字符串
        /// </summary>
        public static DependencyProperty YwStateDescProperty = DependencyProperty.Register("YwStateDesc", typeof(string), typeof(YwMessageUIControl));
        /// <summary>
        /// No default metadata is registered, so the value reads as null until a binding or caller
        /// sets it.
        /// </summary>
        public string YwStateDesc
        {
            get { return (string)this.GetValue(YwStateDescProperty); }
            set { this.SetValue(YwStateDescProperty, value); }
        }

        /// <summary>
        /// 当前咨讯记录实体
        /// </summary>
        public static readonly DependencyProperty YwQuestionProperty =
            DependencyProperty.Register("YwQuestion", typeof(MessageCenterRecord), typeof(YwMessageUIControl));
        /// <summary>
        /// This is the record passed on to the main page when the row is pressed, so it should
        /// match YwQuestionId.
        /// </summary>
        public MessageCenterRecord YwQuestion
        {
            get { return (MessageCenterRecord)this.GetValue(YwQuestionProperty); }
            set { this.SetValue(YwQuestionProperty, value); }
        }

        /// <summary>
        /// 对应咨询记录的账号（Global.Mobile == Mobile）
        /// </summary>
        public static readonly DependencyProperty YwAccountProperty =
            DependencyProperty.Register("YwAccount", typeof(string), typeof(YwMessageUIControl));
        public string YwAccount
        {
            get { return (string)this.GetValue(YwAccountProperty); }
            set { this.SetValue(YwAccountProperty, value); }
        }

        /// <summary>
        /// 对应咨询记录的账号（Global.Mobile == Mobile）的名字，当为群组信息的时候 显示的是群组名称
        /// </summary>
        public static readonly DependencyProperty YwQuestionNameProperty =
            DependencyProperty.Register("YwQuestionName", typeof(string), typeof(YwMessageUIControl));
        public string YwQuestionName
        {
            get { return (string)this.GetValue(YwQuestionNameProperty); }
            set { this.SetValue(YwQuestionNameProperty, value); }
        }

        /// <summary>
        /// 对应咨询记录的id（咨询记录关联群组id）
        /// </summary>
        public static readonly DependencyProperty YwQuestionIdProperty =
            DependencyProperty.Register("YwQuestionId", typeof(string), typeof(YwMessageUIControl));
        public string YwQuestionId
        {
            get { return (string)this.GetValue(YwQuestionIdProperty); }
            set { this.SetValue(YwQuestionIdProperty, value); }
        }

        /// <summary>
        /// 对应咨询记录是单人还是群组单人为0，群为1
        /// </summary>
        public static readonly DependencyProperty YwChatTypeProperty =
            DependencyProperty.Register("YwChatType", typeof(int), typeof(YwMessageUIControl), new PropertyMetadata(0));
        /// <summary>
        /// The PropertyMetadata gives this property a default of 0 when nothing sets it.
        /// </summary>
        public int YwChatType
        {
            get { return (int)this.GetValue(YwChatTypeProperty); }
            set { this.SetValue(YwChatTypeProperty, value); }
        }

        /// <summary>
        /// This flag makes Self_Loaded run its setup only once per instance. Loaded can fire again
        /// when the row is removed from the visual tree and added back. Later changes to
        /// Global.YwPageType or Global.SysVersion are not applied to a row that has already loaded.
        /// </summary>
        bool is_load = false;

        /// <summary>
        /// 加载完成
        /// </summary>
        private void Self_Loaded(object sender, RoutedEventArgs e)
        {


            if (is_load == true) return;

            is_load = true;

            //待批复需要顶层标记
            if (Global.YwPageType == Global.ExpPageType.AwaitFinish)
            {
                // The warning panel appears only on the AwaitFinish page type and is collapsed on
                // all others.
                warnningPanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                warnningPanel.Visibility = System.Windows.Visibility.Collapsed;
            }


            //待处理和待办结里边需要能选中
            if (Global.YwPageType == Global.ExpPageType.AwaitHandle || Global.YwPageType == Global.ExpPageType.AwaitTaken)
            {
                // The checkbox is offered only on the AwaitHandle and AwaitTaken page types, so
                // only those lists can raise checkbox clicks.
                checkbox.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                checkbox.Visibility = System.Windows.Visibility.Collapsed;
            }

            grid.Background = Brushes.Transparent;

            // The siteoforigin pack URI resolves against the application's launch location, so
            // Prompt.png is read from disk and is not an embedded resource.
            numBg.ImageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/NewPic/Prompt.png"));

            // If SysVersion is neither AskVersion nor ExpertVersion, these three elements keep the
            // visibility set in XAML.
            if (Global.SysVersion == Global.SystemVersion.AskVersion)
            {
                //咨询端
                Status_Text.Visibility = System.Windows.Visibility.Visible;
                DP_CLR.Visibility = System.Windows.Visibility.Visible;
                TB_LasMes.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (Global.SysVersion == Global.SystemVersion.ExpertVersion)
            {
                //专家端
                Status_Text.Visibility = System.Windows.Visibility.Hidden;
                // Hidden, unlike Collapsed, keeps Status_Text's layout space, so the row layout
                // stays the same as on the asking side.
                DP_CLR.Visibility = System.Windows.Visibility.Collapsed;
                TB_LasMes.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region 处理列表的点击事件
        private void Self_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A row without a question id ignores clicks. The guard checks YwQuestionId, but the
            // record passed on is YwQuestion, so both must be set together.
            if (string.IsNullOrEmpty(YwQuestionId))
                return;

            // The returned Task is not awaited. Its body contains no pending await, so navigation
            // has already finished when this call returns.
            SwitchWorkItem(YwQuestion);
        }

        /// <summary>
        /// 切换到某个业务咨询
        /// </summary>
        /// <param name="record">咨询记录实体</param>
        /// <returns>将在未来完成任务</returns>
        async Task<bool> SwitchWorkItem(MessageCenterRecord record)
        {
            try
            {
                // The expert side opens the record's chat detail on Global.MainPage. Any other
                // version goes to Global.MainPageTW.
                if (Global.SysVersion == Global.SystemVersion.ExpertVersion)
                {
                    //专家端
                    Global.MainPage.LoadContentViewDetailChat(record);
                }
                else
                {

                    //咨询端
                    Global.MainPageTW.YwChatWithBody_Ask(record);
                }
                // Task.FromResult is already complete, so the await finishes at once. True only
                // means the page call returned without throwing.
                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // The exception is swallowed without being logged, and the caller only sees false.
                return await Task.FromResult(false);
            }

        }
        #endregion

        /// <summary>
        /// 勾选checkboxclick
        /// </summary>
        private void checkbox_Click(object sender, RoutedEventArgs e)
        {
            // Passing this control as the sender lets the shared handler tell which row was
            // checked.
            Global.OnListCheckBoxClick(this, e);
        }

    }

}
