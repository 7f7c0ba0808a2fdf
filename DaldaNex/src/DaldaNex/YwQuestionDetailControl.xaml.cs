/*
 * Shows the detail of one question in a WPF control, with a header, a rich-text body, a strip of
 * 50×50 attachment thumbnails and a row of action buttons (upgrade, ITSM hand-off, good-question
 * and good-answer marks). Init records the id, resets the strip to five placeholder frames on the
 * UI thread and then starts LoadQuestionDetail. LoadQuestionDetail awaits the web service and the
 * name lookup, stores a fetched detail through Global.SQLiteClient, and then does all control
 * updates in one Dispatcher.Invoke. CountIndex, displaynum, leftIndex and rightIndex form a paging
 * window for the strip's arrow buttons; the load sets them and the arrow click handlers move them.
 * The action handlers call the service synchronously and then change the same controls that the
 * Set*State methods configured during the load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Documents;
using DaldaNex.BaseClass;
using System.Windows.Media.Imaging;
using System.Linq;
using DaldaNex.Controls;
using DaldaNex.Helper;
using DaldaNex.Dialogs;
using System.ComponentModel;
#pragma warning disable CS0436

namespace DaldaNex
{
    /// <summary>
    /// YwQuestionDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class YwQuestionDetailControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region Fields and Properties
        /// <summary>
        /// Set from questionDetail.Attachments.Count during the load. The paging window compares
        /// against this total, not against the number of controls inserted into the strip.
        /// </summary>
        private int CountIndex = 0;
        /// <summary>
        /// The 1-based first and last positions of the visible paging window. Both stay 0 until
        /// init_tab_visible finds more attachments than displaynum.
        /// </summary>
        private int leftIndex = 0;
        private int rightIndex = 0;
        /// <summary>
        /// The screen width, captured in LoadQuestionDetail before the UI block and read by
        /// set_attach_margin inside it.
        /// </summary>
        private int screenwidth = 0;
        /// <summary>
        /// How many thumbnails the paging window spans, chosen from screenwidth by
        /// set_attach_margin.
        /// </summary>
        private int displaynum = 0;
        /// <summary>
        /// The last id passed to Init with a non-empty value. It is used by the reload guard and by
        /// every action handler as the question to act on.
        /// </summary>
        private string _questionId;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// When false, SetQuestionUpgradeState, SetQuestionISTMState and
        /// SetGoodQuestionAndAnswerState collapse their button groups whatever the version or page
        /// type.
        /// </summary>
        private bool isEnableOperate = true;
        #endregion
        /// <summary>
        /// 初始化问题详情界面
        /// </summary>
        public YwQuestionDetailControl()
        {
            InitializeComponent();
            // Points bindings in the XAML at this control itself, which is also the
            // PropertyChanged source.
            this.DataContext = this;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="questionId">问题Id</param>
        public void Init(string questionId, bool isEnable = true)
        {
            // Assigned before the guard below, so a repeated Init with the same id still updates
            // the flag. The buttons are not re-evaluated then, because the Set*State methods run
            // only inside LoadQuestionDetail.
            isEnableOperate = isEnable;
            try
            {
                // Ignores null or empty ids. Asking for the question already shown returns without
                // reloading, leaving the current content in place.
                if (string.IsNullOrEmpty(questionId) || _questionId == questionId)
                    return;

                // Recorded before loading, so if the load below fails, a later Init with the same
                // id still returns early.
                _questionId = questionId;
                // Invoke blocks until the lambda has run on the UI thread. The placeholders must
                // exist before the loaders run, because each loader removes the strip's last child
                // before inserting.
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        int iScreenWidth = Global.MainWindow.getScreenWidth();

                        SetAttachmentWordVisible(iScreenWidth);
                        CreateDemoIcons();
                    }
                    ));

                // Not awaited: Init returns at the first await inside LoadQuestionDetail, and
                // exceptions after that point are caught there rather than by the catch below.
                LoadQuestionDetail();
            }
            catch (Exception ex)
            {
                Global.Log.Info("加载问题详情异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Hides the attachment label at widths up to 1024. For example, 1024 collapses it and 1280
        /// shows it.
        /// </summary>
        private void SetAttachmentWordVisible(int value)
        {
            if (value <= 1024)
            {
                tbAttachment.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbAttachment.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 异步加载
        /// </summary>
        public async Task Start_wait()
        {
            // The pool thread only queues ShowWait on the dispatcher with BeginInvoke, so the
            // awaited task finishes once the call is queued, not once the spinner is visible.
            await Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(new ThreadDelegate(ShowWait));
                });
        }
        /// <summary>
        /// 异步消失等待图标
        /// </summary>
        public async Task Stop_wait()
        {
            await Task.Run(() =>
            {
                Dispatcher.BeginInvoke(new ThreadDelegate(HideWait));
            });
        }

        private void ShowWait()
        {
            YWWait.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the spinner keeps its layout space.
        /// </summary>
        private void HideWait()
        {
            YWWait.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 加载问题详情
        /// </summary>
        private async Task LoadQuestionDetail()
        {
            try
            {
                YWQuestionDetail questionDetail = null;
                // A non-null result is written to SQLite. A null result is replaced below by an
                // empty detail carrying only question_id, and the UI code runs against that
                // object.
                questionDetail = (await HttpWebQuestionDetail.Call.YwGetQuestionDetail(_questionId));
                if (questionDetail != null)
                {
                    Global.SQLiteClient.YwInsertQuestionDetail(questionDetail);
                }

                if (questionDetail == null)
                {
                    questionDetail = new YWQuestionDetail();
                    questionDetail.question_id = _questionId;
                }

                screenwidth = Global.MainWindow.getScreenWidth();
                // The creator's name is resolved from the account before switching threads, so the
                // Invoke lambda does no awaiting.
                string creator = await AddressbookManager.Call.QueryPersonsName(questionDetail.account);
                // Order matters inside this block. The permission states run first;
                // SetGoodQuestionAndAnswerState copies the upgrade container's visibility to the
                // spliter. set_attach_margin fixes displaynum before init_tab_visible, at the end,
                // compares it with CountIndex. An exception in here propagates out of Invoke to
                // the catch below, and the remaining steps are skipped.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        //根据用户权限决定是否显示问题升级控件
                        SetQuestionUpgradeState(questionDetail.is_upgrade);
                        //根据用户权限决定是否显示对接ITSM控件
                        SetQuestionISTMState(questionDetail.is_itsm, questionDetail.ItsmId);
                        //设置知识过滤标记状态
                        SetGoodQuestionAndAnswerState(questionDetail.KnowledgeType);
                        //根据屏幕宽度设置附件显示数量
                        set_attach_margin();
                        //添加问题主体信息
                        btntext.Document.Blocks.Clear();

                        //发问人信息
                        if (!string.IsNullOrEmpty(creator))
                        {
                            creator_name.Text = creator;
                        }
                        else
                        {
                            creator_name.Text = "";
                        }

                        //职务信息
                        if (!string.IsNullOrEmpty(questionDetail.position))
                        {
                            position.Text = questionDetail.position;
                        }
                        else
                        {
                            position.Text = "";
                        }

                        //发问时间
                        if (!string.IsNullOrEmpty(questionDetail.create_date))
                        {
                            // DateTime.Parse uses the current culture. An unparseable value
                            // throws, ending the whole UI block through the outer catch.
                            subTime.Text = DateTime.Parse(questionDetail.create_date).ToString("yyyy年MM月dd日");
                        }
                        else
                        {
                            subTime.Text = "";
                        }

                        //使用Run方式显示问题编号和内容
                        if (!string.IsNullOrEmpty(questionDetail.question_busi_id))
                        {
                            // The body paragraph is added only when question_busi_id is present.
                            // For example, "Q1" gives a bold black "Q1： " followed by the content
                            // in gray #666666. Without a business id, the body stays empty even if
                            // there is content.
                            Paragraph p = new Paragraph();
                            Run run1 = new Run(questionDetail.question_busi_id + "： ");
                            run1.Foreground = Brushes.Black;
                            run1.FontWeight = FontWeights.Bold;
                            p.Inlines.Add(run1);
                            Run run2 = new Run(questionDetail.content);
                            run2.Foreground = UtilityHelper.GetSolidColorBrush("#666666");
                            p.Inlines.Add(run2);
                            btntext.Document.Blocks.Add(p);
                        }

                        //是否加急
                        if (questionDetail.is_urgent.Equals("Y", StringComparison.OrdinalIgnoreCase))
                        {
                            urgent_flag.Text = "加急";
                            urgent_flag.Foreground = Brushes.Red;
                        }
                        else
                        {
                            urgent_flag.Text = "普通";
                            urgent_flag.Foreground = Brushes.Black;
                        }

                        // Only resets the arrow buttons; the five placeholder frames added by Init
                        // stay for the loaders to replace.
                        this.ClearQuestionDetailAttachment();
                        var attachment = questionDetail.Attachments;
                        CountIndex = attachment.Count;
                        // A single 1-based counter runs across all four loops. For example, two
                        // images, one voice and one scan code get indexes 1, 2, 3 and 4, which
                        // become strip slots 0 to 3.
                        int index = 0;

                        //遍历图片资源        
                        for (int i = 0; i < questionDetail.imgs.Count(); i++)
                        {
                            string msgtype = questionDetail.imgs[i].type;
                            string fileurl = questionDetail.imgs[i].value;
                            // Advanced for every entry, so an entry that is neither image nor
                            // video consumes a number without adding a control.
                            index++;

                            //图片
                            if (msgtype.Equals("image", StringComparison.OrdinalIgnoreCase))
                            {
                                load_imagecontrol(index, fileurl, attachment);
                            }
                                //视频
                            else if (msgtype.Equals("video", StringComparison.OrdinalIgnoreCase))
                            {
                                load_Videocontrol(index, fileurl, attachment);
                            }
                        }

                        //遍历语音资源
                        for (int i = 0; i < questionDetail.voices.Count(); i++)
                        {
                            index++;
                            load_Voicecontrol(index, questionDetail.voices[i].value, attachment);
                        }

                        //扫描码内容
                        for (int i = 0; i < questionDetail.scanCodes.Count(); i++)
                        {
                            index++;
                            // An exact, case-sensitive match on "image". Every other scan-code
                            // type is shown as a text tile holding the value.
                            if (questionDetail.scanCodes[i].type == "image")
                            {
                                load_imagecontrol(index, questionDetail.scanCodes[i].value, attachment);
                            }
                            else
                            {
                                load_Textcontrol(index, questionDetail.scanCodes[i].value, attachment);
                            }
                        }
                        //遍历文件资源        
                        for (int i = 0; i < questionDetail.Files.Count(); i++)
                        {
                            string msgtype = questionDetail.Files[i].type;
                            string fileurl = questionDetail.Files[i].value;
                            index++;
                            //文件
                            if (msgtype.Equals("file", StringComparison.OrdinalIgnoreCase))
                            {
                                // Files use the image control too, but receive
                                // questionDetail.Files as their list rather than Attachments.
                                load_imagecontrol(index, fileurl, questionDetail.Files);
                            }
                        }

                        init_tab_visible();
                    }));
            }
            catch (Exception ex)
            {
                Global.Log.Info("加载问题详情异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 清理问题详情的附件
        /// </summary>
        private void ClearQuestionDetailAttachment()
        {
            // Left is Collapsed and right is Hidden, matching what the arrow handlers use when
            // each end of the window is reached.
            this.leftBtn.Visibility = Visibility.Collapsed;
            this.rightBtn.Visibility = Visibility.Hidden;
        }

        #region 加载各种类型控件
        /// <summary>
        /// 加载图片控件
        /// </summary>
        private void load_imagecontrol(int index, string url, List<YwQuestionAttachment> attachments)
        {
            try
            {
                // Each attachment control gets the same 50×50 size and 10-pixel left margin as the
                // placeholder frames, so replacing a frame does not shift the strip.
                YwFJImageUIControl imagecontrol = new YwFJImageUIControl();
                imagecontrol.Width = 50;
                imagecontrol.Height = 50;
                imagecontrol.HorizontalAlignment = HorizontalAlignment.Center;
                imagecontrol.VerticalContentAlignment = VerticalAlignment.Center;

                imagecontrol.Index = index;
                imagecontrol.QuestionAttachment = attachments;
                imagecontrol.FileUrl = url;
                imagecontrol.Margin = new Thickness(10, 0, 0, 0);

                int num = this.attchedFilesContainer.Children.Count;
                // Each loader keeps the strip's child count fixed by dropping the last child and
                // inserting the new control at slot index - 1. With the five placeholder frames
                // from CreateDemoIcons, attachment 1 goes to slot 0 and a trailing placeholder is
                // dropped, attachment 2 goes to slot 1, and so on. If the container is empty,
                // RemoveAt(-1) throws, the catch logs it, and nothing is added.
                this.attchedFilesContainer.Children.RemoveAt(num - 1);

                this.attchedFilesContainer.Children.Insert(index - 1, imagecontrol);
            }
            catch (Exception ex)
            {
                Global.Log.Info("加载图片控件异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 加载语音控件
        /// </summary>
        private void load_Voicecontrol(int index, string url, List<YwQuestionAttachment> attachments)
        {
            try
            {
                // grid1 is collapsed so the voice control shows only its compact tile in the
                // strip.
                NormalVoiceUIControl voicecontrol = new NormalVoiceUIControl(2);
                voicecontrol.grid1.Visibility = Visibility.Collapsed;
                voicecontrol.Width = 50;
                voicecontrol.Height = 50;
                voicecontrol.HorizontalAlignment = HorizontalAlignment.Center;
                voicecontrol.VerticalContentAlignment = VerticalAlignment.Center;
                // Passes the strip position and the shared attachment list to the voice control,
                // as the image and video loaders do.
                voicecontrol.set_question_info(index, attachments);
                this.voicecontrol_ini(voicecontrol, url);
                voicecontrol.Margin = new Thickness(10, 0, 0, 0);

                int num = this.attchedFilesContainer.Children.Count;
                this.attchedFilesContainer.Children.RemoveAt(num - 1);

                this.attchedFilesContainer.Children.Insert(index - 1, voicecontrol);
            }
            catch (Exception ex)
            {
                Global.Log.Info("加载语音控件异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 加载视频控件
        /// </summary>
        private void load_Videocontrol(int index, string url, List<YwQuestionAttachment> attachments)
        {
            try
            {
                // Set up like the image tile. The video receives only its position and the
                // attachment list, not the URL.
                NormalVideoUIControl videocontrol = new NormalVideoUIControl(2);
                videocontrol.Width = 50;
                videocontrol.Height = 50;
                videocontrol.HorizontalAlignment = HorizontalAlignment.Center;
                videocontrol.VerticalContentAlignment = VerticalAlignment.Center;
                videocontrol.SetQuestionInfo(index, attachments);
                videocontrol.Margin = new Thickness(10, 0, 0, 0);

                int num = this.attchedFilesContainer.Children.Count;
                this.attchedFilesContainer.Children.RemoveAt(num - 1);

                this.attchedFilesContainer.Children.Insert(index - 1, videocontrol);
            }
            catch (Exception ex)
            {
                Global.Log.Info("加载视频控件异常：" + ex.Message);
            }
        }

        /// <summary>
        /// The url argument here is the scan code's text, which becomes msg_content of the text
        /// tile.
        /// </summary>
        private void load_Textcontrol(int index, string url, List<YwQuestionAttachment> attachments)
        {
            try
            {
                YwTextUIControl textcontrol = new YwTextUIControl();
                textcontrol.Bdouble = true;
                textcontrol.nheight = 50;
                textcontrol.nwidth = 50;
                textcontrol.Index = index;
                textcontrol.all_attachement = attachments;
                textcontrol.msg_content = url;
                textcontrol.Margin = new Thickness(10, 0, 0, 0);

                int num = this.attchedFilesContainer.Children.Count;
                this.attchedFilesContainer.Children.RemoveAt(num - 1);

                this.attchedFilesContainer.Children.Insert(index - 1, textcontrol);
            }
            catch (Exception ex)
            {
                Global.Log.Info("加载文本控件异常：" + ex.Message);
            }
        }

        private void voicecontrol_ini(NormalVoiceUIControl voicecontrol, string url)
        {
            // Takes everything after the last '/'. For "a/b/c.amr", LastIndexOf gives 3, and
            // Substring(4, 9 − 3 − 1 = 5) gives "c.amr". With no '/', LastIndexOf is −1 and the
            // whole string is kept.
            string fileName = url.Substring(url.LastIndexOf("/") + 1, (url.Length - url.LastIndexOf("/")) - 1);
            // The local path is ResourceDir plus ywmsg\voices\ plus the file name.
            voicecontrol.Filename = Global.ResourceDir + "ywmsg\\voices\\" + fileName;

            voicecontrol.file_url = url;
            // Substitutes the configured file-server address for Global.File_Server_Key in the
            // remote URL.
            voicecontrol.file_url = voicecontrol.file_url.Replace(Global.File_Server_Key, ECUrl.Invoke.UrlFileServer);
            
        }
        #endregion 加载各种类型控件

        /// <summary>
        /// Opens the paging window only when there are more attachments than fit. For example,
        /// CountIndex 9 with displaynum 7 shows the right arrow and sets the window to 1..7.
        /// Otherwise the indexes keep their previous values.
        /// </summary>
        private void init_tab_visible()
        {
            try
            {
                if (CountIndex > displaynum)
                {
                    rightBtn.Visibility = Visibility.Visible;

                    leftIndex = 1;
                    rightIndex = displaynum;
                }
            }
            catch (Exception ex)
            {

                Global.Log.Info("init_tab_visible方法异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Slides the window one step right. With 9 attachments and window 1..7, a click gives 2..8
        /// and shows the left arrow; the next click gives 3..9 and hides the right arrow. Only the
        /// counters and arrow visibility change here; the strip's children are not touched.
        /// </summary>
        private void rightBtn_Clicked_1(object sender)
        {
            if (rightIndex >= CountIndex)
            {
                rightBtn.Visibility = Visibility.Hidden;
                return;
            }

            leftIndex++;
            rightIndex++;

            if (rightIndex >= CountIndex)
            {
                rightBtn.Visibility = Visibility.Hidden;
            }
            if (leftIndex > 1)
            {
                leftBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The mirror of the right arrow. From 3..9, a click gives 2..8 and shows the right arrow;
        /// the next click gives 1..7 and collapses the left arrow.
        /// </summary>
        private void leftBtn_Clicked_1(object sender)
        {
            if (leftIndex <= 1)
            {
                leftBtn.Visibility = Visibility.Collapsed;
                return;
            }

            rightIndex--;
            leftIndex--;

            if (leftIndex <= 1)
            {
                leftBtn.Visibility = Visibility.Collapsed;
            }

            if (rightIndex < CountIndex)
            {
                rightBtn.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Only 1440, 1280 and 1024 are mapped, to 7, 6 and 3 thumbnails. Any other width falls
        /// back to 7.
        /// </summary>
        private void set_attach_margin()
        {
            if (1440 == this.screenwidth)
            {
                this.displaynum = 7;
            }
            else if (1280 == this.screenwidth)
            {
                this.displaynum = 6;
            }
            else if (1024 == this.screenwidth)
            {
                this.displaynum = 3;
            }
            else
            {
                this.displaynum = 7;
            }
        }

        /// <summary>
        /// 生成附件面板上的默认图标框
        /// </summary>
        private void CreateDemoIcons()
        {
            // Clears the strip and adds exactly five placeholder frames. These are what the
            // loaders' remove-last, insert-at-slot scheme replaces.
            attchedFilesContainer.Children.Clear();
            for (int i = 0; i < 5; i++)
            {
                Image demoIcon = CreateDefaultIcon();
                attchedFilesContainer.Children.Insert(i, demoIcon);
            }
        }

        /// <summary>
        /// 显示默认的图标框
        /// </summary>
        /// <returns>默认图标</returns>
        private Image CreateDefaultIcon()
        {
            // The placeholder is the Picture-frame image from the application's resources, sized
            // and spaced like a real attachment tile.
            Image defaultIcon = new Image()
            {
                Margin = new Thickness(10, 0, 0, 0),
                Stretch = Stretch.Fill,
                Width = 50,
                Height = 50,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Source = new BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/NewPic/Picture-frame.png")),
                Cursor = System.Windows.Input.Cursors.Hand
            };

            return defaultIcon;
        }

        /// <summary>
        /// Runs only if the dialog returns OK. The service call is synchronous on the UI thread; a
        /// non-zero status shows its desc and leaves the button usable.
        /// </summary>
        private void Upgrade_TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            QuestionUpgrageDialog dialog = new QuestionUpgrageDialog();
            dialog.ShowDialog();
            if (dialog.Result == MessageBoxResult.OK)
            {
                try
                {
                    string type = dialog.SelectedType;
                    string reason = dialog.Reason;

                    YwQuestionOpResult result = HttpWebQuestionUpgrade.Call.QuestionToUpgrade(_questionId, ConfigManager.CurrentUserName, type, reason);
                    if (result.status != 0)
                    {
                        MyMessageBox.Show("问题升级提交失败:" + result.desc, "", "");
                        return;
                    }

                    // On success the upgrade text and its container are disabled, as
                    // SetQuestionUpgradeState does for state "1".
                    questionUpgrade.Text = "此问题已升级";
                    questionUpgrade.IsEnabled = false;
                    questionUpgradeContainer.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    Global.Log.Error(" Question upgrade failed: " + ex.Message);
                }
            }
        }

        private void SetQuestionUpgradeState(string state)
        {
            // The upgrade group and the spliter are hidden in AskVersion, on the ShortWorkFlow,
            // FirstPage and FindExpert pages, and whenever isEnableOperate is false.
            if (Global.SysVersion == Global.SystemVersion.AskVersion || Global.YwPageType == Global.ExpPageType.ShortWorkFlow
                || Global.YwPageType == Global.ExpPageType.FirstPage || Global.YwPageType == Global.ExpPageType.FindExpert
                ||!isEnableOperate)
            {
                this.questionUpgradeContainer.Visibility = Visibility.Collapsed;
                this.spliter.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                this.functionsContainer.Visibility = Visibility.Visible;
                this.questionUpgradeContainer.Visibility = Visibility.Visible;
            }

            // "1" means already upgraded and disables the button; any other value, including null,
            // leaves it enabled.
            if (state == "1")
            {
                this.questionUpgrade.Text = "问题已升级";
                this.questionUpgrade.IsEnabled = false;
                this.questionUpgradeContainer.IsEnabled = false;
            }
            else
            {
                this.questionUpgrade.Text = "问题升级";
                this.questionUpgrade.IsEnabled = true;
                this.questionUpgradeContainer.IsEnabled = true;
            }
        }

        private void SetQuestionISTMState(string itsm, string itsmNo)
        {
            // Shown only for ExpertVersion on the AwaitHandle page, with Ywstaffroles.Call.HasISTM
            // equal to "1" and isEnableOperate true.
            if (Global.SysVersion != Global.SystemVersion.ExpertVersion || Global.YwPageType != Global.ExpPageType.AwaitHandle
                || !Ywstaffroles.Call.HasISTM.Equals("1") || !isEnableOperate)
            {
                this.ITSMContainer.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                this.ITSMContainer.Visibility = Visibility.Visible;
                this.functionsContainer.Visibility = Visibility.Visible;
            }

            // An already handed-off question hides the action and shows the stored ITSM number
            // instead.
            if (itsm == "1")
            {
                this.ITSMContainer.Visibility = Visibility.Collapsed;
                this.tbITSMNo.Text = itsmNo;
                this.tbITSMNo.Visibility = Visibility.Visible;
            }
            else
            {
                this.ITSMControl.Visibility = Visibility.Visible;
                this.ITSMContainer.IsEnabled = true;
                this.ITSMControl.IsEnabled = true;
                this.ITSMContainer.ToolTip = null;
                this.tbITSMNo.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs only on OK. On a zero status, the returned ItsmNo replaces the action in the
        /// header; a non-zero status shows desc and changes nothing.
        /// </summary>
        private void ITSM_TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            QuestionISTMDialog dialog = new QuestionISTMDialog();
            dialog.ShowDialog();
            if (dialog.Result == MessageBoxResult.OK)
            {
                try
                {
                    string type = dialog.SelectedType;

                    YwQuestionOpResult result = HttpWebQuestionITSM.Call.QuestionToITSM(_questionId, type);
                    if (result.status != 0)
                    {
                        MyMessageBox.Show("对接ITSM失败:" + result.desc, "", "");
                        return;
                    }

                    this.ITSMContainer.Visibility = Visibility.Collapsed;
                    this.tbITSMNo.Visibility = Visibility.Visible;
                    this.tbITSMNo.Text = result.ItsmNo;
                    this.ITSMControl.ToolTip = "已对接到ITSM系统";
                }
                catch (Exception ex)
                {
                    Global.Log.Error(" Question To ITSM failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Hidden under the same version, page and isEnableOperate conditions as the upgrade group.
        /// </summary>
        private void SetGoodQuestionAndAnswerState(string state)
        {
            if (Global.SysVersion == Global.SystemVersion.AskVersion || Global.YwPageType == Global.ExpPageType.ShortWorkFlow
                || Global.YwPageType == Global.ExpPageType.FirstPage || Global.YwPageType == Global.ExpPageType.FindExpert
                || !isEnableOperate)
            {
                this.goodAnswerContainer.Visibility = Visibility.Collapsed;
                this.goodQuestionContainer.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                this.goodAnswerContainer.Visibility = Visibility.Visible;
                this.goodQuestionContainer.Visibility = Visibility.Visible;
                this.functionsContainer.Visibility = Visibility.Visible;
            }

            // "0" means already marked good question and "1" good answer. Either value disables
            // both buttons and shows the matching badge. Any other value, including null, enables
            // both.
            bool isEnabled = state != "0" && state != "1";
            this.goodQuestion.IsEnabled = isEnabled;
            this.goodQuestionContainer.IsEnabled = isEnabled;
            this.goodAnswer.IsEnabled = isEnabled;
            this.goodAnswerContainer.IsEnabled = isEnabled;
            
            this.goodQuestionImg.Visibility = state == "0" ? Visibility.Visible : Visibility.Collapsed;
            this.goodAnswerImg.Visibility = state == "1" ? Visibility.Visible : Visibility.Collapsed;
            // Copies the visibility that SetQuestionUpgradeState set earlier in the same load, so
            // this must run after it.
            this.spliter.Visibility = this.questionUpgradeContainer.Visibility;
        }

        private void GoodQuestion_TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {            
            // Sends "0", the same code that SetGoodQuestionAndAnswerState reads as a good-question
            // mark. On success both buttons are disabled, so a question gets only one mark.
            var opResult = HttpWebQuestionDetail.Call.SetGoodQuestionOrAnswer(_questionId, ConfigManager.CurrentUserName, "0");
            if (opResult.status != 0)
            {
                MyMessageBox.Show("标记好问题失败:" + opResult.desc, "", "");
                return;
            }

            this.goodQuestion.IsEnabled = false;
            this.goodQuestionContainer.IsEnabled = false;
            this.goodQuestionImg.Visibility = Visibility.Visible;

            this.goodAnswer.IsEnabled = false;
            this.goodAnswerContainer.IsEnabled = false;
            
        }

        private void GoodAnswer_TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Sends "1", the good-answer code. On success the answer badge appears and both
            // buttons are disabled, as in the good-question handler.
            var opResult = HttpWebQuestionDetail.Call.SetGoodQuestionOrAnswer(_questionId, ConfigManager.CurrentUserName, "1");
            if (opResult.status != 0)
            {
                MyMessageBox.Show("标记好回答失败:" + opResult.desc, "", "");
                return;
            }

            this.goodAnswer.IsEnabled = false;
            this.goodAnswerContainer.IsEnabled = false;
            this.goodAnswerImg.Visibility = Visibility.Visible;

            this.goodQuestion.IsEnabled = false;
            this.goodQuestionContainer.IsEnabled = false;
        }
    }
}
