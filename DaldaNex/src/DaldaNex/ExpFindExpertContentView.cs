/*
 * Handles part of a chat page: sending an expression on double-click, switching the page to a
 * service account, building that account's menu buttons, marking messages as read, resolving
 * display names and managing chatroom members. The methods share page state such as
 * CurrentAccount, IsChatroom, _nameText, MessageList and QuestionMemberList. Update resets that
 * state and assigns the new CurrentAccount before it loads personal info, history and the menu.
 * Work that touches controls after an await is queued onto the UI thread through
 * Dispatcher.BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using DaldaNex.BaseClass;
using System.Windows.Threading;
using DaldaNex.Helper;
using System.Linq;
using DaldaNex.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace DaldaNex
{
    public partial class ExpFindExpertContentView : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// 双击表情
        /// </summary>
        private void Like_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each click bumps the counter and starts its own 300 ms timer that resets the counter
            // to zero. An even count therefore means a second click landed before the timer fired.
            // For example, the first click gives 1 (odd, nothing sent) and a second click 200 ms
            // later gives 2 (even, send).
            ++ doubleClickCount;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (s, e1) => {
                timer.IsEnabled = false;
                doubleClickCount = 0;
            };
            timer.IsEnabled = true;
            if (doubleClickCount % 2 == 0) {
                timer.IsEnabled = false;
                doubleClickCount = 0;
                // Only TextBlock sources carry expression text. If SendRichText throws, the popup
                // and toggle are left open and the error is swallowed.
                if (e.Source is TextBlock) {
                    TextBlock tb = e.Source as TextBlock;
                    try {
                        SendRichText(tb.Text);
                        expressionPopup.IsOpen = false;
                        sectionExpBtn.IsChecked = false;
                    }
                    catch (Exception) { }
                }
            }
        }

        private void LoadChatroomView()
        {
            SetUIComment(); LoadChatroomMembers(CurrentAccount);
        }

        private void ShowExpertDetail()
        {
            // Shows the keyboard input row and collapses the service menu row, the reverse of
            // LoadServiceAccountMenu. A height of NaN means the row sizes to its content.
            serviceAccountGrid.Height = 0;
            keyGrid.Height = double.NaN;
            if (detail != null)
            {
                question_name.Text = detail.Login_Name;
                position.Text = detail.Position_Name;
                // The creation time is formatted only when it is present. OnlieCount is copied
                // through as given.
                if (detail.Create_Time != null)
                {
                    startTime.Text = DateTime.Parse(detail.Create_Time).ToString("yyyy年MM月dd日");
                }
                online_people.Text = detail.OnlieCount;
            }
        }

        async Task<bool> Load(string account)
        {
            try
            {
                // Clears unread counts in the local database and in the item list. The read report
                // uses CurrentAccount and IsChatroom, not the account argument. Errors are logged
                // and the method returns true either way.
                if (Global.SQLiteClient != null)
                {
                    Global.SQLiteClient.UpdateMessageCenterRecordUnReadCount(account);
                    Global.SQLiteClient.UpdateMessageUnReadCount(account);
                }
                if (PagesHelper.ExpFindExpertItemsView != null)
                {
                    PagesHelper.ExpFindExpertItemsView.UpdateMessageRecordUnRead(account, 0);
                }
                GlobalFunction.ReportMessageReaded(ConfigManager.CurrentUserName, CurrentAccount, IsChatroom);
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.Message.ToString());
            }
            return true;
        }

        /// <summary>
        /// 获取显示昵称
        /// </summary>
        async Task<bool> GetNickName(string account)
        {
            try
            {
                // Picks the chatroom name from SQLite or the person's name from the address book.
                // On failure _nameText keeps its previous value.
                if (IsChatroom)
                {
                    _nameText = await Global.SQLiteClient.GetChatroomName(account);
                }
                else
                    _nameText = await AddressbookManager.Call.QueryPersonsName(account);
            }
            catch (Exception)
            {
            }
            return true;
        }

        private bool IsCurrentAccountRecord(MessageCenterRecord p)
        {
            return p.Account == CurrentAccount;
        }

        private void ClosePopup()
        {
            if(popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        async Task LoadServiceAccountMenu(List<PublicMenuInfo> list)
        {
            try
            {
                // An empty list leaves the current layout untouched. The UI work is queued and not
                // awaited, so the returned task can complete before the buttons exist.
                if (list.Count > 0)
                {
                    Dispatcher.BeginInvoke(new ThreadDelegate(
                    () =>
                    {
                        inputGrid.Margin = new Thickness(5, 1, 5, 1);
                        // Clearing the old buttons and columns first keeps menus from piling up
                        // when the page switches between accounts.
                        menuGrid.Children.Clear();
                        menuGrid.ColumnDefinitions.Clear();
                        for (int i = 0; i < list.Count; i++)
                        {
                            ColumnDefinition st = new ColumnDefinition();
                            // Each entry gets its own equal-width star column. Three entries give
                            // three columns of one third each.
                            st.Width = (GridLength)new GridLengthConverter().ConvertFromString("*");
                            menuGrid.ColumnDefinitions.Add(st);
                            PublicAccountMenuButton pamb = new PublicAccountMenuButton();
                            pamb.Height = 40;
                            pamb.MenuInfo = list[i];
                            pamb.MenuClicked += MenuClicked;
                            Grid.SetColumn(pamb, i);
                            menuGrid.Children.Add(pamb);
                        }
                        // Shows the menu row and collapses the keyboard row, the reverse of
                        // ShowExpertDetail.
                        serviceAccountGrid.Height = double.NaN;
                        keyGrid.Height = 0;
                    }), new object[0]);

                }
            }catch(Exception ex){}
        }

        async Task<bool> Update(string account)
        {
            try
            {
                contentList.ItemsSource = MessageList;
                // Everything below runs only when the page switches to a different account, so
                // repeating the same account keeps the current messages.
                if (CurrentAccount != account)
                {
                    IsAdmin = false;
                    isInited = false;
                    UpdateMessageCenterRecord(account);
                    IsChatroom = false;
                    IsServiceAccount = true;//公众号
                    sms_send_mode = false;
                    QuestionMemberList.Clear();
                    MessageList.Clear();
                    // CurrentAccount is assigned after the lists are cleared and before the
                    // loaders run, which point at it.
                    CurrentAccount = account;

                    LoadPersonalInfo(CurrentAccount);
                    LoadHistoryMessage(50, false);

                    // The menu is built only once the page is loaded and a public account with a
                    // matching AccountID exists.
                    if (IsLoaded)
                    {
                        PulicAccountInfo _a = null;
                        try
                        {
                            _a = Global.PublicAccountInfoList.FirstOrDefault(d => d.AccountID == account);
                        }
                        catch (Exception ex)
                        {
                            _a = null;
                        }
                        if (_a != null)
                        {
                            await LoadServiceAccountMenu(_a.MenuInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return true;
        }

        private async Task QueryChatroomMembers(string roomjid)
        {
            try
            {
                QueryChatroomMembersEventArgs arg = null;
                arg = await HttpRequestMemberInfo.Call.RequestQueryChatroomMembers(roomjid as string);
                // The member list is cleared on the UI thread at Input priority. This happens even
                // when the request returns null or a non-zero status, which leaves the list empty.
                Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
                {
                    QuestionMemberList.Clear();
                    if (arg != null && arg.status == 0)
                    {
                        foreach (var item in arg.MemberList)
                        {
                            try
                            {
                                // A failure for one member skips that member without stopping the
                                // rest.
                                question_member_list_add(item, false);
                            }catch(Exception ex){ }
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Input, new object[0]);
            }
            catch (Exception ex) { }
        }

        private async void GetMemberInfo(string account, bool check_state)
        {
            // When the account is not in the list, a join request is sent. It carries the current
            // user's name, nickname, and role and organisation as UTF-8 bytes, with an Online
            // state.
            var QuestionMember = QuestionMemberList.FirstOrDefault(d1 => d1.Mobile.Equals(account));
            if (QuestionMember == null)
            {  
                MemberInfo info = new MemberInfo();
                info.UserName = ConfigManager.CurrentUserName;
                info.MyNickName = _nameText;
                info.MyFullRole = GlobalFunction.Utf8Bytes(_position);
                info.MyDescription = GlobalFunction.Utf8Bytes(_organize);
                info.UserState = UserState.Online;
                await HttpRequestMemberInfo.Call.RequestJoinChatRoom(CurrentAccount, ConfigManager.CurrentUserName, info);
            }
            else
            {
                try
                {
                    // The matched entry is appended under a lock, and MemberCount is refreshed
                    // from the list's count.
                    lock (QuestionMemberList)
                    {
                        QuestionMemberList.Add(QuestionMember);
                        MemberCount = QuestionMemberList.Count;
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
