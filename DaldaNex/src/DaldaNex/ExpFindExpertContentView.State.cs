/*
 * Holds the state of one open conversation page: the current account, flags for chat room and
 * roles, and observable lists of messages, question members and chat-room members. Paging and
 * member counts notify bound views. The constructor binds messages to contentList, and every
 * insert goes through InsertMessage to AddNewMessage. Sending an emoji and the screen-capture hook
 * do nothing while no CurrentAccount is set; UnInit clears the account and all lists on logout.
 * PublicAccountMenuButton shows a menu item's name and raises MenuClicked after normal click
 * handling.
 */
using DaldaNex.BaseClass;
using DaldaNex.Helper;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DaldaNex
{
    /// <summary>
    /// 聊聊找专家会话窗口：当前会话状态、成员列表、消息列表
    /// </summary>
    public partial class ExpFindExpertContentView : Page, System.ComponentModel.INotifyPropertyChanged
    {
        public string CurrentAccount { get; set; }
        public string CurrentEnterCode { get; set; }
        public bool IsChatroom { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsServiceAccount { get; set; }

        /// <summary>
        /// These lists are public fields, which bindings by path cannot read, so the constructor
        /// assigns MessageList to the list's ItemsSource in code.
        /// </summary>
        public ObservableCollection<MessageData> MessageList = new ObservableCollection<MessageData>();
        public ObservableCollection<QuestionMember> QuestionMemberList = new ObservableCollection<QuestionMember>();
        public ObservableCollection<ChatroomMemberInfo> Members = new ObservableCollection<ChatroomMemberInfo>();

        //当前会话记录与讨论组详情
        internal MessageCenterRecord expert;
        internal ExpertDetail detail;

        private string _nameText = string.Empty;
        private string _position = string.Empty;
        private string _organize = string.Empty;
        private bool isInited = false;
        private bool isQuiting = false;
        private bool sms_send_mode = false;
        //表情双击计数
        private int doubleClickCount = 0;

        private long totalCount = 0;
        /// <summary>
        /// Every set raises PropertyChanged, even with an unchanged value, so bindings on the count
        /// and paging flag follow all changes.
        /// </summary>
        public long TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; OnPropertyChanged("TotalCount"); }
        }

        private bool canLoadMore = false;
        public bool CanLoadMore
        {
            get { return canLoadMore; }
            set { canLoadMore = value; OnPropertyChanged("CanLoadMore"); }
        }

        private int memberCount = 0;
        public int MemberCount
        {
            get { return memberCount; }
            set { memberCount = value; OnPropertyChanged("MemberCount"); }
        }

        public ExpFindExpertContentView()
        {
            this.InitializeComponent();
            this.contentList.ItemsSource = this.MessageList;
            // The async lambda lets the click return at once while sending runs; awaiting
            // SendMsg_Click makes any exception surface on the UI context instead of going
            // unobserved.
            this.send.Click += async (s, e) => await SendMsg_Click(s, e);
        }

        private void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising when nothing is subscribed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        private string GenerateUUid()
        {
            return UtilityHelper.GenerateUUid();
        }

        /// <summary>
        /// 插入一条消息；ignoreAccount 为历史消息插入，insertPos 为 -1 时追加到末尾
        /// </summary>
        public async Task<bool> InsertMessage(MessageData data, bool ignoreAccount = false, int insertPos = -1, bool isfromself = true)
        {
            // With the default arguments a plain call appends the message at the end as a live
            // message from the current user.
            return await AddNewMessage(data, ignoreAccount, insertPos, isfromself);
        }

        private void scrolltoEnd()
        {
            // The check is needed because with an empty list Count - 1 is -1 and indexing would
            // throw.
            if (this.contentList.Items.Count > 0)
            {
                this.contentList.ScrollIntoView(this.contentList.Items[this.contentList.Items.Count - 1]);
            }
        }

        private void RefreshMessagesOnUi()
        {
            // Refresh makes the list re-read items whose changes the collection did not announce,
            // and then the view scrolls to the newest item.
            this.contentList.Items.Refresh();
            this.scrolltoEnd();
        }

        private async void PopupClose()
        {
            // The popup closes 1.5 seconds later without blocking the caller; as async void, the
            // caller cannot wait for it.
            await Task.Delay(1500);
            ClosePopup();
        }

        private void set_sms_send_mode(bool mode)
        {
            sms_send_mode = mode;
        }

        /// <summary>
        /// 表情面板选中的表情（text 为表情名）以表情消息发出
        /// </summary>
        private void SendRichText(string text)
        {
            if (string.IsNullOrEmpty(CurrentAccount))
                return;
            // The emoji is looked up by name; an unknown name is still sent, with an empty
            // description.
            ExpressionDetail exp = ExpressionsHelper.Expressions.FirstOrDefault(d => d.Name == text);
            MessageData data = MessageHelper.SendExpression(text, exp != null ? exp.Desc : string.Empty, IsChatroom, CurrentAccount);
            // The task is not awaited, so this method returns before the message is added.
            InsertMessage(data);
        }

        /// <summary>
        /// 群聊时显示群名称，隐藏问题操作按钮
        /// </summary>
        private void UIcomment(MessageCenterRecord record)
        {
            if (record != null)
            {
                question_name.Text = record.Name;
            }
            // The three buttons are hidden even when record is null; only the name update depends
            // on it.
            markBtn.Visibility = Visibility.Collapsed;
            cyBtn.Visibility = Visibility.Collapsed;
            bjBtn.Visibility = Visibility.Collapsed;
        }

        private void SetUIComment()
        {
            UIcomment(expert);
        }

        private void OnChatroomSelected()
        {
            // BeginInvoke queues LoadChatroomView on the page's dispatcher and returns at once, so
            // the view loads after the current UI work.
            this.Dispatcher.BeginInvoke(new Action(LoadChatroomView));
        }

        public async Task LoadChatroomMembers(string roomjid)
        {
            await QueryChatroomMembers(roomjid);
        }

        private async Task LoadPersonalInfo(string account)
        {
            await GetNickName(account);
        }

        private async Task UpdateMessageCenterRecord(string account)
        {
            await Load(account);
        }

        public void OnChatroomDestoryed(string roomjid, int status)
        {
            MessageCenterAction(roomjid, status);
        }

        /// <summary>
        /// 截图热键的发送函数，没有打开会话时为 null
        /// </summary>
        public OnSendScreenImg get_send_img_fun()
        {
            // Null tells the capture hotkey that there is no open conversation to send to.
            if (string.IsNullOrEmpty(CurrentAccount))
            {
                return null;
            }
            return SendImg;
        }

        private void picBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // The filter limits the picker to common image types; cancelling the picker sends
            // nothing.
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            if (dialog.ShowDialog() == true)
            {
                SendImg(dialog.FileName);
            }
        }

        private void sectionPicBtn_Click(object sender, RoutedEventArgs e)
        {
            OnSendScreenImg send_img_fun = get_send_img_fun();
            // Capture starts only with an open conversation, and NewCutScreen gets SendImg as the
            // callback for the cut image.
            if (send_img_fun != null)
            {
                Global.MainWindow.NewCutScreen(send_img_fun);
            }
        }

        /// <summary>
        /// 图片消息先保存并显示，上传和发送由图片消息控件完成
        /// </summary>
        private void SendImg(string fileName)
        {
            // The message is written to the local store with Unknown status before it is shown,
            // because the picture message control uploads and sends it later.
            MessageData md = new MessageData();
            md.Direction = MessageData.SendDirection.Outing;
            md.ID = UtilityHelper.GenerateUUid();
            md.MessageContent = fileName;
            md.IsChatroom = IsChatroom;
            md.MessageType = MessageData.ClientMessageType.Picture;
            md.SendAccount = CurrentAccount;
            md.MemberAccount = ConfigManager.CurrentUserName;
            md.SenderName = ConfigManager.CurrentNickName;
            md.ToAccount = CurrentAccount;
            // The time uses a 24-hour clock with seconds, so text order matches time order.
            md.SenderTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            md.Status = MessageData.SendStatus.Unknown;
            Global.SQLiteClient.AddMessageRecord(CurrentAccount, md);
            InsertMessage(md);
        }

        /// <summary>
        /// 退出登录时清空当前会话
        /// </summary>
        public async Task UnInit()
        {
            // Clearing the account first makes the emoji and capture paths treat the page as
            // having no conversation; the method contains no await, so it completes synchronously.
            CurrentAccount = string.Empty;
            MessageList.Clear();
            QuestionMemberList.Clear();
            Members.Clear();
        }

        private void MenuClicked(object sender, EventArgs e)
        {
            var button = sender as PublicAccountMenuButton;
            if (button != null && button.MenuInfo != null)
            {
                // The text sent is the menu item's Key, not its displayed Name.
                SendTextMessage(button.MenuInfo.Key);
            }
        }
    }

    /// <summary>
    /// 公众号菜单按钮
    /// </summary>
    public class PublicAccountMenuButton : Button
    {
        private PublicMenuInfo menuInfo;
        public PublicMenuInfo MenuInfo
        {
            get { return menuInfo; }
            // Content shows the menu name; setting null clears the button text.
            set { menuInfo = value; this.Content = value != null ? value.Name : null; }
        }

        public event EventHandler MenuClicked;

        protected override void OnClick()
        {
            base.OnClick();
            // Base OnClick runs first, so Click handlers and any command fire before MenuClicked.
            MenuClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
