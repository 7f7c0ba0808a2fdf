/*
 * A user control for picking people or departments for the operation named by OperateType, which
 * then either hands the picks to a subscriber or sends them to the server itself. On Loaded it
 * fills the branch combo with company names, polling every 100 ms while none are available, or for
 * medal awarding with two medal kinds. A change of combo selection loads candidates on a worker
 * task into rootContacts, which contactList shows. Double-clicking a candidate copies it into
 * selectedContacts, which inviteList shows, after checks for each operation. OK then raises
 * OnMembersSelected, or for hand-over, take-over and medals asks for confirmation and posts the
 * request in the background.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using DaldaNex.Controls;
using DaldaNex.BaseClass;
using System.Windows.Threading;
using DaldaNex.ViewModels;
using DaldaNex.Database;
using DaldaNex.Helper;
using System.Windows.Media;

namespace DaldaNex
{
    //交接人员选择控件
    public partial class YwSelectMember : UserControl
    {
        /// <summary>
        /// Set on the first Loaded, so later Loaded events (the control shown again) only clear the
        /// picks instead of filling the combo a second time.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Candidates for the current combo choice; it is replaced, not cleared, on each change, so
        /// the search filter and contactList must read the field afresh.
        /// </summary>
        private ObservableCollection<ContactData> rootContacts = new ObservableCollection<ContactData>();
        /// <summary>
        /// Picks shown in inviteList; Self_Loaded swaps in a new instance before binding, so
        /// handlers always go through the field.
        /// </summary>
        private ObservableCollection<ContactData> selectedContacts = new ObservableCollection<ContactData>();
        /// <summary>
        /// Source contact last marked IsSelected in the candidate list, so only one candidate stays
        /// highlighted.
        /// </summary>
        ContactData previousSelectedContact = null;
        /// <summary>
        /// One-second countdown toward dstime; its callback re-enables okBtn and hides TimeGrid
        /// when it ends.
        /// </summary>
        private DispatcherTimer remaintime = new DispatcherTimer();
        /// <summary>
        /// Today at 17:00, built by appending the time to the short date string and fixed when the
        /// control is created.
        /// </summary>
        private DateTime dstime = DateTime.Parse(DateTime.Now.ToShortDateString() + " 17:00:00");
        /// <summary>
        /// Polls for organization data when LoadCities finds no branch companies at load time.
        /// </summary>
        private DispatcherTimer initializeCheckTimer = new DispatcherTimer();

        /// <summary>
        /// Remaining counts of the two medal kinds, set by LoadMedalmembers from the server total
        /// and used on double-click to cap how many people may be picked.
        /// </summary>
        private int nuanXinMedalCount = 0;
        private int heiDaiMedalCount = 0;
        /// <summary>
        /// Must be set before the control loads, because Self_Loaded reads it once to choose the
        /// combo contents; the default unknow makes CheckSelectedValid refuse OK.
        /// </summary>
        public YwOperationType OperateType { get; set; }
        /// <summary>
        /// 分派、转派、传阅、邀请、商机转派：确认后把选中的人员交给所在的 YwSelectMemberWindow 处理
        /// </summary>
        public event Action<List<ContactData>, bool> OnMembersSelected;
        public YwSelectMember()
        {
            OperateType = YwOperationType.unknow;
            remaintime.Interval = TimeSpan.FromSeconds(1);
            remaintime.Tick += RemaintimeCallback;
            InitializeComponent();
            // XAML bindings resolve against the control itself.
            this.DataContext = this;
            this.Loaded += Self_Loaded;
            // A shared static event, so the X on any RightMemberTemplate reaches RemoveClick,
            // which ignores senders that are not a RightMemberTemplate or whose contact is not
            // among this control's picks.
            Global.RemoveClick += RemoveClick;
        }

        private void RemaintimeCallback(object sender, EventArgs e)
        {
          TimeSpan t1 = new TimeSpan(DateTime.Now.Ticks);

          // Duration makes the difference absolute, so the text shows the distance to 17:00 on
          // either side; at 16:30:15 it reads 00:29:45.
          TimeSpan spand = t1.Subtract(new TimeSpan(dstime.Ticks)).Duration();

          // The countdown ends only when the difference is exactly zero whole and fractional
          // seconds.
          if (spand.TotalSeconds == 0)
          {
            remaintime.Stop();
            TimeGrid.Visibility = Visibility.Collapsed;
            okBtn.IsEnabled = true;
            return;
          }

          // Strips the fractional seconds, turning 00:29:45.1234567 into 00:29:45.
          string ts = System.Text.RegularExpressions.Regex.Replace(spand.ToString(), @"\.\d+$", "");
          this.RemainTime.Text = ts;
        }

        //标准颁发勋章用到，专家排序编辑框点击Ｘ
        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            RightMemberTemplate rmt = sender as RightMemberTemplate;
            if (rmt == null)
                return;
            if (selectedContacts.Contains(rmt.Contact))
                selectedContacts.Remove(rmt.Contact);
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._isLoaded)
            {
                // Later loads keep the combo and candidate list as they were and start with no
                // picks.
                selectedContacts.Clear();
                return;
            }

            // Fetches expert online states once when none have been loaded yet.
            if (Global.ExpertsOnline == null)
                GlobalFunction.UpdateExpertsOnlineState();
            
            this._isLoaded = true;

            // A new collection is bound here, so the instance created with the field is never
            // shown.
            this.selectedContacts = new ObservableCollection<ContactData>();
            this.inviteList.ItemsSource = this.selectedContacts;

            switch (this.OperateType)
            {
                case YwOperationType.AwardMedal:  //标准颁发勋章
                    {
                        // Medal mode has no countdown: the timer is stopped and OK is enabled at
                        // once.
                        this.remaintime.Stop();
                        this.TimeGrid.Visibility = Visibility.Collapsed;
                        okBtn.IsEnabled = true;

                        tb_ShowTB.Text = "当前可授予：";
                        // Combo index 0 and 1 stand for the two medal kinds; the index later picks
                        // the image, the server request, the title and which count is updated.
                        branchCompanyCombox.Items.Add("暖心勋章");
                        branchCompanyCombox.Items.Add("黑带勋章");
                        this.branchCompanyCombox.SelectedIndex = 0;
                        // Only the dispatcher role enables the combo here; otherwise its enabled
                        // state is left unchanged.
                        if (Ywstaffroles.Call.is_dispatcher())
                            this.branchCompanyCombox.IsEnabled = true;
                        break;
                    }
                case YwOperationType.QTakeOver:
                case YwOperationType.QHandOver:
                    {
                        // Hand-over and take-over stay locked to the branch that LoadCities
                        // preselects from the user's CityID.
                        this.branchCompanyCombox.IsEnabled = false;
                        bool loadResult = LoadCities();
                        // No branches yet: show the loading overlay and retry every 100 ms until
                        // data arrives.
                        if (!loadResult)
                        {
                            this.loadingControl.Visibility = Visibility.Visible;
                            this.initializeCheckTimer.Interval = TimeSpan.FromMilliseconds(100);
                            this.initializeCheckTimer.Tick += this.initializeCheckTimer_Tick;
                            this.initializeCheckTimer.Start();
                        }
                        break;
                    }
                default:
                    {
                        // Questions, members and business items may go to any branch.
                        if (!LoadCities())
                        {
                            this.loadingControl.Visibility = Visibility.Visible;
                            this.initializeCheckTimer.Interval = TimeSpan.FromMilliseconds(100);
                            this.initializeCheckTimer.Tick += this.initializeCheckTimer_Tick;
                            this.initializeCheckTimer.Start();
                        }
                        break;
                    }
            }
       }

        private bool LoadCities()
        {
            int indexSelected = 0;
            // Ordered by DepId; indexSelected counts positions in this order, so with DepIds 3, 1,
            // 2 and CityID 2 the names go in as 1, 2, 3 and index 1 is selected.
            var list = OriganizationViewModel.Call.BranchCompanys.OrderBy(d => d.DepId);
            foreach (var curCity in list)
            {
                this.branchCompanyCombox.Items.Add(curCity.Name);
                if (curCity.DepId == Ywstaffroles.Call.CityID)
                    branchCompanyCombox.SelectedIndex = indexSelected;
                indexSelected++;
            }

            // The OrderBy is deferred, so Any checks BranchCompanys again; true means at least one
            // branch was added.
            return list.Any();
        }

        private void initializeCheckTimer_Tick(object sender, EventArgs e)
        {
            bool hasLoaded = this.LoadCities();
            // Polling also stops once the view model reports initialized, even if it has no
            // branches, and the overlay is then hidden.
            if (hasLoaded || OriganizationViewModel.Call.IsInitialized)
            {
                this.initializeCheckTimer.Stop();
                this.loadingControl.Visibility = Visibility.Collapsed;
            }
        }

        #region 城市选择事件
        private void BranchCompanyComboxSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The overlay stays visible until the worker task below finishes.
                loadingControl.Visibility = Visibility.Visible;
                switch (this.OperateType)
                {
                    case YwOperationType.AwardMedal:
                        {
                            // Picks are dropped because each medal kind has its own remaining
                            // count.
                            this.selectedContacts.Clear();
                            BitmapImage bImagexz = null;
                            // Index 1 shows the second medal image; any other index falls back to
                            // the first.
                            switch(this.branchCompanyCombox.SelectedIndex)
                            {
                                case 0:
                                    bImagexz = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/lx_1.png"));
                                    break;
                                case 1:
                                    bImagexz = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/hd_1.png"));
                                    break;
                                default:
                                    bImagexz = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/lx_1.png"));
                                    break;
                            }
                            
                            BitmapImage bImagecha = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Medal/cha.png"));
                            xz_IB.ImageSource = bImagexz;
                            cha_IB.ImageSource = bImagecha;

                            // The index is read on the UI thread before the task starts, so the
                            // worker never touches the combo.
                            int citycombox = branchCompanyCombox.SelectedIndex;
                            // LoadMedalmembers blocks on the server off the UI thread and marshals
                            // its own list update; the overlay is hidden after it returns.
                            Task.Factory.StartNew(new Action(delegate ()
                            {
                                this.LoadMedalmembers(citycombox);
                                this.Dispatcher.BeginInvoke(new Action(delegate ()
                                {
                                    loadingControl.Visibility = Visibility.Collapsed;
                                }));
                            }));
                            break;
                        }
                    default:
                        {
                            // Cancels any list load still running for an earlier choice.
                            OriganizationViewModel.Call.StopLoadList();
                            var stype = this.branchCompanyCombox.SelectedItem.ToString();
                            if (String.IsNullOrEmpty(stype))
                                return;

                            // A fresh collection is bound before the fill, so persons appear in
                            // the visible list as the view model adds them.
                            this.rootContacts = new ObservableCollection<ContactData>();
                            this.contactList.ItemsSource = this.rootContacts;
                            // The company is found by its displayed name; it is null if no name
                            // matches.
                            var company = OriganizationViewModel.Call.BranchCompanys.FirstOrDefault(it =>
                            {
                                return it.Name == stype;
                            });

                            // With unknow no person list is requested.
                            if (this.OperateType != YwOperationType.unknow)
                            {
                                Task.Factory.StartNew(new Action(delegate
                                {
                                    // The view model gets rootContacts and this Dispatcher, so it
                                    // can add persons on the UI thread.
                                    OriganizationViewModel.Call.GetPersonsByAreaIdAndCurrentAccount(company.DepId
                                        , ConfigManager.CurrentUserName, this.rootContacts, this.Dispatcher);
                                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                                    {
                                        loadingControl.Visibility = Visibility.Collapsed;
                                    }));
                                }));
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
                // Any exception in the handler is logged with an empty message.
                Global.Log.Error("");
            }
        }
        
        #endregion

        #region Search 
        private void SearchButton_Click(object sender)
        {
            var txt = search.text.Text;
            // An empty box or the placeholder text shows the full candidate list.
            if (String.IsNullOrEmpty(txt) || txt == "姓名\\手机号")
            {
              contactList.ItemsSource = this.rootContacts;
            }
            else
            {
              // A lazy, case-sensitive substring filter on name or mobile over the current
              // rootContacts; typing 138 keeps anyone whose mobile contains 138.
              contactList.ItemsSource = this.rootContacts.Where(i => i.Name.Contains(txt) || i.Mobile.Contains(txt));
            }
        }

    private void search_TextChangedEvent(object sender, string value)
    {
      // An empty box gets the gray search icon, any text the highlighted one.
      if (value.Length==0) {
        changebtsearchColor(true);
      }else{
        changebtsearchColor(false);
      }
    }

    private void changebtsearchColor(Boolean isGray)
    {
      // Invoke runs the icon swap on the UI thread whichever thread calls.
      this.Dispatcher.Invoke(new Action(delegate
      {
        Uri uri;
        if (isGray)
        {
          uri= new Uri("pack://siteoforigin:,,,./Photo/home/serch-2.png");
        }else{
          uri = new Uri("pack://siteoforigin:,,,./Photo/MainMenu/search-on.png");
        }
        search_img.ImageSource = new BitmapImage(uri);
      }));
    }
    #endregion

    private void OKBtn_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // OK with nothing picked does nothing.
                if (selectedContacts.Count <= 0)
                    return;

                if (CheckSelectedValid() == false)
                    return;
                // For operations other than hand-over, take-over and medals, a subscriber receives
                // a copy of the picks plus whether any is a department, and this control sends
                // nothing; with no subscriber they fall through to the confirmation, and
                // YwQuestionOperate then only hides the overlay.
                if (OnMembersSelected != null && this.OperateType != YwOperationType.QHandOver
                    && this.OperateType != YwOperationType.QTakeOver && this.OperateType != YwOperationType.AwardMedal)
                {
                    OnMembersSelected(selectedContacts.ToList(), IsSelectedDepartment());
                    return;
                }
                // Proceeds only when the confirmation box returns OK.
                if (MyMessageBox.ShowMessageBox("您确定要执行该操作?", "提示","取消","确认") != MessageBoxResult.OK)
                    return;
                loadingControl.Visibility = Visibility.Visible;

                List<string> list = new List<string>();
                foreach (var item in selectedContacts)
                {
                    // Departments are sent by ID, people by mobile number.
                    if (item.Type == ContactData.ContactType.Department)
                        list.Add(item.ID);
                    else
                        list.Add(item.Mobile);

                }

                // Combo index and department flag are captured on the UI thread for the worker.
                int citycombox = branchCompanyCombox.SelectedIndex;
                bool isdepartment = IsSelectedDepartment();

                //发送报文
                Task.Factory.StartNew(new Action(delegate ()
                {
                    // The returned task is not awaited; failures surface only through its own
                    // logging.
                    this.YwQuestionOperate(list, isdepartment, citycombox);
                }));

                // The picks are cleared right after queuing, before the server answers.
                selectedContacts.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread; the server calls inside are synchronous.
        /// </summary>
        private async Task YwQuestionOperate(List<String> list,bool isdepartment, int citycombox)
        {
            try
            {
                YwQuestionOpResult result = null;
                // Maps the control's operation type to the request's operation type.
                var opType = GlobalFunction.GetOperateType(this.OperateType);
                if (this.OperateType == YwOperationType.QHandOver
                    || this.OperateType == YwOperationType.QTakeOver)
                {
                    //交接转单
                    var opArg = new QuestionOperationArgs()
                    {
                        QuestionOperateType = opType,
                        QuestionDispather = ConfigManager.CurrentUserName,
                        QuestionToIds = list,
                        IsDepartment = isdepartment
                    };
                    result = HttpWebQuestionOperation.Call.CommitQuestionOperation(opArg);

                    //弹出提示消息
                    string strTitle = string.Empty;
                    if (this.OperateType == YwOperationType.QHandOver)
                        strTitle = "交接转单";
                    else if (this.OperateType == YwOperationType.QTakeOver)
                        strTitle = "交接取单";

                    // A nonzero status means failure and shows a tip with the operation's title.
                    if (result.status != 0)
                        Global.MainPage.ShowTips(strTitle + "失败，请联系系统管理员。");
                }
                else if (this.OperateType == YwOperationType.AwardMedal)
                {
                    string strTitle = string.Empty;

                    // Index 0 or 1 picks the medal title; the same index is sent to the server as
                    // the medal kind.
                    if (citycombox == 0)
                    {
                        strTitle = "颁发暖心勋章";
                    }
                    else if (citycombox == 1)
                    {
                        strTitle = "颁发黑带勋章";
                    }

                    result = Global.HttpClient.YwPubMedalOp(list,citycombox);
                    // On failure the overlay is hidden and the server's desc shown on the UI
                    // thread, and the candidate reload is skipped.
                    if(result.status != 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate()
                        {
                            loadingControl.Visibility = Visibility.Collapsed;
                            MyMessageBox.Show(strTitle + "失败，" +result.desc, "", "");
                        }));

                        return;
                    }
                    // On success the candidates and remaining count for the same kind are
                    // reloaded, so the shown count reflects the award.
                    this.LoadMedalmembers(citycombox);
                }

                //发送成功
                this.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    loadingControl.Visibility = Visibility.Collapsed;
                }));
            }
            catch (Exception mfe)
            {
                // Logs this method's name with the exception message.
                Global.Log.Error("functon [" + System.Reflection.MethodBase.GetCurrentMethod().Name + "] failed,原因:" + mfe.Message);
            }

            return;
        }

        private bool IsSelectedDepartment()
        {
            // One department among the picks makes the whole request count as a department
            // request.
            foreach(var d in selectedContacts)
            {
                if (d.Type == ContactData.ContactType.Department)
                    return true;
            }
            return false;
        }

        private bool CheckSelectedValid()
        {
            // Only the unknow type is rejected; every other type passes.
            if (this.OperateType == YwOperationType.unknow)
            {
                MessageBox.Show("操作类型错误");
                return false;
            }
            return true;
        }

        #region MemberList events
        public void AddSelectedItems(LeftMemberTemplate obj, List<ContactData> list)
        {
        }

        private void YwSelectMemberUIControl_DoubleChangedEvent(object obj)
        {
            try
            {
                LeftMemberTemplate contactControl = obj as LeftMemberTemplate;
                // Any shared member selection is cleared before a new pick.
                Global.SelectMember = null;

                if (this.OperateType == YwOperationType.QTakeOver || this.OperateType == YwOperationType.QHandOver)
                {
                    // Hand-over and take-over accept persons only, and each new pick replaces the
                    // previous one, so at most one person is picked.
                    if (contactControl.Contact.Type == ContactData.ContactType.Person)
                    {
                        selectedContacts.Clear();
                    }
                    else
                    {
                        MyMessageBox.Show("请选择人员！","","");
                        return;
                    }
                }
                else if(this.OperateType == YwOperationType.AwardMedal)
                {
                    // Medal picks are refused when the kind's count is zero or the picks already
                    // reach it; with a count of 3 and 3 picked, the fourth is refused.
                    if(branchCompanyCombox.SelectedIndex == 0)
                    {
                        if(this.nuanXinMedalCount == 0)
                        {
                            MyMessageBox.Show("当前暖心勋章已分配完", "", "");
                            return;
                        }

                        if(this.selectedContacts.Count >= this.nuanXinMedalCount)
                        {
                            MyMessageBox.Show("暖心勋章只够分配给" + this.nuanXinMedalCount.ToString() + "人", "", "");
                            return;
                        }
                    }
                    else if(branchCompanyCombox.SelectedIndex == 1)
                    {
                        if(this.heiDaiMedalCount == 0)
                        {
                            MyMessageBox.Show("当前黑带勋章已分配完", "", "");
                            return;
                        }

                        if(this.selectedContacts.Count >= this.heiDaiMedalCount)
                        {
                            MyMessageBox.Show("黑带勋章只够分配给" + this.heiDaiMedalCount.ToString() + "人", "", "");
                            return;
                        }
                    }
                }

                // A copy goes into the picks, so setting Showbox and Checkbox for the picked list
                // leaves the candidate's own contact untouched.
                ContactData tmpContact = new ContactData();
                tmpContact.Name = contactControl.Contact.Name;
                tmpContact.Mobile = contactControl.Contact.Mobile;
                tmpContact.ID = contactControl.Contact.ID;
                tmpContact.Showbox = true;
                tmpContact.Checkbox = false;

                tmpContact.Type = contactControl.Contact.Type;
                tmpContact.AvaterPath = contactControl.Contact.AvaterPath;
                tmpContact.ContactImage = contactControl.Contact.GetContactImage();
                tmpContact.Online = contactControl.Contact.Online;
                tmpContact.Avg_resp_time = contactControl.Contact.Avg_resp_time;
                tmpContact.Avg_sat_str = contactControl.Contact.Avg_sat_str;
                tmpContact.HandleNum = contactControl.Contact.HandleNum;
                tmpContact.SolveTime = contactControl.Contact.SolveTime;

                ContactData sContact = null;
                // Non-persons count as duplicates when name and mobile both match, persons when
                // the name alone matches, so two people with the same name cannot both be picked.
                if (contactControl.Contact.Type != ContactData.ContactType.Person)
                    sContact = selectedContacts.Where(c => (c.Name == tmpContact.Name && c.Mobile == tmpContact.Mobile)).FirstOrDefault();
                else
                    sContact = selectedContacts.Where(c => (c.Name == tmpContact.Name)).FirstOrDefault();
                // The highlight moves to the clicked candidate even when the pick is then refused
                // as a duplicate.
                if (previousSelectedContact != null)
                    previousSelectedContact.IsSelected = false;

                contactControl.Contact.IsSelected = true;
                previousSelectedContact = contactControl.Contact;
                
                if (sContact == null)
                    selectedContacts.Add(tmpContact);

                else
                {
                    MyMessageBox.Show("请不要重复选择！","","");
                    return;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        //取单编辑框双击删除
        private void ListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // A double-click that began on an avatar sets this shared flag; the handler consumes
            // it once and keeps the pick.
            if (Global.IsAvaterDoubleClick)
            {
                Global.IsAvaterDoubleClick = false;
                return;
            }
            Global.SelectMember = null;
            try
            {
                var lmt = sender as ListBoxItem;
                if (lmt != null)
                    selectedContacts.Remove(lmt.DataContext as ContactData);
            }
            catch (Exception)
            {

            }
        }

        //取勋章
        private bool LoadMedalmembers(int selectedindex)
        {
            int totalinner = 0;
            // Blocking server call; totalinner returns the remaining count for the requested medal
            // kind.
            ObservableCollection<ContactData> contacts = Global.HttpClient.YwGetMedalMembers(ConfigManager.CurrentUserName, selectedindex,out totalinner);

            // Index 0 updates one count; every other index updates the other.
            if(selectedindex == 0)
                this.nuanXinMedalCount = totalinner;
            else
                this.heiDaiMedalCount = totalinner;

            // List and label updates are marshalled to the UI thread, since this runs on a worker.
            this.Dispatcher.BeginInvoke(new ThreadDelegate(async () =>
            {
                try
                {
                    this.rootContacts = contacts;
                    if (selectedindex == 0)
                    {
                        this.xz_num.Text = this.nuanXinMedalCount.ToString();
                    }
                    else if(selectedindex == 1)
                    {
                        this.xz_num.Text = this.heiDaiMedalCount.ToString();
                    }
                }
                catch (Exception e)
                {
                    Global.Log.Error("加载勋章候选人异常：" + e.Message);
                }
                // Outside the try, so the new list is bound even if updating the count label
                // fails.
                this.contactList.ItemsSource = this.rootContacts;
            }));
            return true;
        }
    }
}
