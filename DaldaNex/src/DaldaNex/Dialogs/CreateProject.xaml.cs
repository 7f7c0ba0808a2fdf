/*
 * A modal window that either creates a project or assigns a task, depending on IsCreateTask, which
 * must be set before the window loads because Self_Loaded reads it once to choose the setup path.
 * Both paths share one member strip, rebuilt from ViewModel.ProjectMemberList: the list is cleared
 * on load, filled by the invite dialogs, pruned by each member control's delete event, and redrawn
 * by InitMemberList. On OK the name, description and members are checked, then
 * ViewModel.CreateProject receives the due date in task mode or the logo path in project mode,
 * plus the chosen type name. The window also closes whenever the login page raises its close
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;
using DaldaNex.Controls;
using DaldaNex.Helper;
using DaldaNex.ViewModels;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Application = System.Windows.Application;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// CreateProject.xaml 的交互逻辑
    /// </summary>
    public partial class CreateProject : Window
    {
        /// <summary>
        /// Chosen subtype or project type passed to CreateProject; written only by the two combo
        /// box selection handlers, so it stays empty when no type list is offered.
        /// </summary>
        string typeName = "";

        /// <summary>
        /// Folder of the last accepted logo file, so the next file dialog reopens there instead of
        /// the common pictures folder.
        /// </summary>
        string lastOpenPath = string.Empty;

        /// <summary>
        /// Logo path sent to CreateProject in project mode: the default icon path set in
        /// InitProjectObject until a chosen file's thumbnail path replaces it.
        /// </summary>
        string uploadlogopath = string.Empty;

        /// <summary>
        /// Returns null when DataContext is not an ICircleViewModel; every method below reads its
        /// member lists through this property.
        /// </summary>
        private ICircleViewModel ViewModel
        {
            get
            {
                try
                {
                    return DataContext as ICircleViewModel;
                }
                catch (Exception)
                {

                }

                return null;
            }
        }

        /// <summary>
        /// 是否创建项目
        /// </summary>
        public bool IsCreateTask { get; set; }

        public CreateProject()
        {
            InitializeComponent();


            // Setup waits for Loaded because IsCreateTask and DataContext are assigned after
            // construction.
            this.Loaded += new RoutedEventHandler(Self_Loaded);
            this.Unloaded += new RoutedEventHandler(Self_Unloaded);

            Global.LoginPage.CloseEvent += new CloseEventHandler(LoginPage_CloseEvent);
            // Removing a new delegate for the same method and target detaches the one added above,
            // so the global login page event stops referring to this window once it closes.
            this.Closed += (s, args) => Global.LoginPage.CloseEvent -= new CloseEventHandler(LoginPage_CloseEvent);
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }


        void Self_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both handlers are detached after the first unload, so a later load does not run the
            // setup again.
            this.Loaded -= new RoutedEventHandler(Self_Loaded);
            this.Unloaded -= new RoutedEventHandler(Self_Unloaded);
        }

        void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsCreateTask)
            {
                InitTaskObject();
            }
            else
            {
                InitProjectObject();
            }

            // Each opening starts from an empty member list, so members left over from an earlier
            // dialog on the same view model are dropped.
            ViewModel.ProjectMemberList.Clear();

            InitMemberList();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ok_btn_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrEmpty(tbProjectName.Text))
            {
                MyMessageBox.Show("请填写名称");
                return;
            }

            if (string.IsNullOrEmpty(input.Text))
            {
                MyMessageBox.Show("请填写详细描述");
                return;
            }

            if (!ViewModel.ProjectMemberList.Any())
            {
                MyMessageBox.Show("请选择人员");
                return;
            }

            if (IsCreateTask)
            {
                if (string.IsNullOrEmpty(datePicker.Text))
                {
                    MyMessageBox.Show("请选择日期");
                    return;
                }
            }
            // Unparsed text leaves dateresult at default(DateTime), which formats as "0001-01-01";
            // in project mode the date string is computed but not used.
            if (ViewModel != null)
            {
                DateTime dateresult;
                DateTime.TryParse(datePicker.Text.Trim(), out dateresult);
                string timeString = dateresult.ToString("yyyy-MM-dd");
                // The third argument changes meaning by mode: the yyyy-MM-dd due date for a task,
                // the logo file path for a project.
                ViewModel.CreateProject(tbProjectName.Text.Trim(), input.Text.Trim(), IsCreateTask ? timeString : uploadlogopath, typeName);
                Close();
            }
        }


        #region 创建任务
        void InitTaskObject()
        {
            title.Text = "分派任务：";
            projectName.Text = "任务名称：";
            projectDesc.Text = "任务描述：";

            timePanel.Visibility = System.Windows.Visibility.Visible;
            logoPanel.Visibility = System.Windows.Visibility.Collapsed;
            // The default due date is one day after the current time, formatted yyyy-MM-dd to
            // match what the OK handler parses.
            datePicker.Text = DateTime.Now.Add(TimeSpan.FromDays(1)).ToString("yyyy-MM-dd");
            datePicker.DateValidationError += datePicker_DateValidationError;
            datePicker.SelectedDateChanged += datePicker_SelectedDateChanged;

            // Subtypes are offered only when the view model is a CircleProjectsViewModel;
            // otherwise the subtype panel keeps its XAML visibility and typeName stays empty.
            CircleProjectsViewModel _viewModel = ViewModel as CircleProjectsViewModel;
            if (_viewModel != null)
            {
                List<string> subtypes = _viewModel.GetTaskSubType();
                if (subtypes.Any())
                {
                    this.subtypeCombox.ItemsSource = subtypes;
                    // Preselecting the first entry gives the selection handler a value to copy
                    // into typeName before the user touches the box.
                    this.subtypeCombox.SelectedIndex = 0;
                }
                // An empty subtype list hides the panel and leaves typeName empty.
                this.subtypePanel.Visibility = subtypes.Any() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void subtypeCombox_SelectedIndexChanged(object sender, EventArgs e)
        {
            typeName = subtypeCombox.SelectedItem.ToString();
        }
        #endregion

        #region 创建项目
        /// <summary>
        /// Project mode shows the default team icon and records its path under the application
        /// startup folder, so a project created without uploading a logo still sends a path.
        /// </summary>
        void InitProjectObject()
        {
            LogoImage.ImageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/icon/myTeam.png"));
            uploadlogopath = System.Windows.Forms.Application.StartupPath + "\\\\Photo\\icon\\myTeam.png";
            // Project types come only from a CircleRequirementsViewModel; the first type is
            // preselected and the panel is hidden when the list is empty.
            CircleRequirementsViewModel _viewModel = ViewModel as CircleRequirementsViewModel;
            if (_viewModel != null)
            {
                List<string> _types = _viewModel.GetProjectType();
                if (_types.Any())
                {
                    this.projectTypeCombox.ItemsSource = _types;
                    this.projectTypeCombox.SelectedIndex = 0;
                }
                this.projectTypePanel.Visibility = _types.Any() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void projectTypeCombox_SelectedIndexChanged(object sender, EventArgs e)
        {
            typeName = projectTypeCombox.SelectedItem.ToString();
        }
        #endregion

        #region 成员管理
        /// <summary>
        /// 初始成员容器
        /// </summary>
        private void InitMemberList()
        {
            // Rebuilds every member control from ProjectMemberList; controls are never patched in
            // place, so callers change the list and then call this.
            membersContainer.Children.Clear();
            var memberslist = ViewModel.ProjectMemberList;
            // In project mode the creator must be a member: if missing from the list, the current
            // user is found in QuestionMemberList by Mobile and inserted at index 0. If the user
            // is absent there too, the message is shown and the strip stays empty because it was
            // already cleared.
            if (!IsCreateTask)
            {
                //把自身加到成员中
                var cur = memberslist.Where(p => p.Mobile == Helper.ConfigManager.CurrentUserName).FirstOrDefault();
                if (cur == null)
                {
                    var me = ViewModel.QuestionMemberList.Where(it => it.Mobile == ConfigManager.CurrentUserName).FirstOrDefault();
                    if (me == null)
                    {
                        MyMessageBox.Show("我不在圈子中无法创建项目，请联系管理解决！");
                        return;
                    }
                    memberslist.Insert(0, me);
                }
            }

            for (int i = 0; i < memberslist.Count; i++)
            {
                CreateMemberControl(i, memberslist[i]);
            }
        }

        private void CreateMemberControl(int i, QuestionMember qm)
        {
            PersonControl pc = new PersonControl();
            pc.Member = qm;
            pc.Width = 50;
            pc.Height = 80;
            pc.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            pc.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            pc.Margin = new Thickness(5, 0, 0, 0);
            pc.IsUnsupportSelection = true;
            // The current user cannot be removed from a project, but in task mode every member,
            // the current user included, gets a delete button.
            if (qm.Mobile != DaldaNex.Helper.ConfigManager.CurrentUserName || IsCreateTask)
            {
                pc.CanDelete = true;
                pc.FileDeleted += OnFileDeleted;
            }
            membersContainer.Children.Insert(i, pc);
        }


        /// <summary>
        /// Removes both the clicked member control and the matching entry in ProjectMemberList so
        /// the strip and the list stay in step. The handler is detached first so the same control
        /// cannot trigger a second removal.
        /// </summary>
        void OnFileDeleted(object sender, EventArgs e)
        {
            PersonControl pc = sender as PersonControl;
            if (pc == null || membersContainer == null)
                return;
            pc.FileDeleted -= OnFileDeleted;
            var index = membersContainer.Children.IndexOf(pc);
            if (index < 0)
                return;
            membersContainer.Children.RemoveAt(index);
            var memberslist = ViewModel.ProjectMemberList;
            memberslist.RemoveAt(memberslist.IndexOf(pc.Member));
        }

        /// <summary>
        /// 邀请成员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InviteMember_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Task mode picks from this circle's QuestionMemberList in a multi-select dialog
                // and reads the result after it closes; project mode uses the invite window, which
                // reports its choice through the OnInviteMembersOpDone callback.
                if (IsCreateTask)
                {
                    PersonSelectionDialog opWin = new PersonSelectionDialog();
                    opWin.Owner = Global.MainWindow;
                    opWin.IsSingleSelection = false;
                    opWin.IsDoubleClickClosed = true;
                    opWin.MembersList = ViewModel.QuestionMemberList.ToList();

                    opWin.ShowDialog();
                    if (opWin.ReturnResult == DialogReturn.OK)
                    {
                        OnInviteMembersDone(opWin.SelectedMembers.ToList());
                    }
                }
                else
                {
                    YwSelectMemberWindow opWin = new YwSelectMemberWindow();
                    opWin.Owner = Global.MainWindow;
                    opWin.Operate_Type = YwOperationType.InviteMember;
                    opWin.Title = "邀请成员";
                    opWin.OnInviteMembersOpDone += OnInviteMembersDone;
                    opWin.OnCancleDone += OnCancelDone;
                    opWin.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Failures in either dialog are logged and swallowed, leaving the current member
                // list unchanged.
                Global.Log.Error("邀请成员异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Adds only members whose Mobile is not already in the list, so inviting the same person
        /// twice keeps one entry, then redraws the whole strip.
        /// </summary>
        private void OnInviteMembersDone(List<QuestionMember> qmlist)
        {
            var memberslist = ViewModel.ProjectMemberList;
            foreach (var item in qmlist)
            {
                if (memberslist.Where(p => p.Mobile == item.Mobile).FirstOrDefault() == null)
                {
                    memberslist.Add(item);
                }
            }
            InitMemberList();
        }
        #endregion

        /// <summary>
        /// Members are added only in OnInviteMembersDone, so a cancelled invite has nothing to
        /// undo.
        /// </summary>
        private void OnCancelDone()
        {
        }

        private void LogoUpload_Click(object sender, RoutedEventArgs e)
        {
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // Opens in the folder of the last accepted logo, or in the common pictures folder
                // the first time.
                if (!string.IsNullOrEmpty(lastOpenPath))
                {
                    openFileDialog.InitialDirectory = lastOpenPath;
                }
                else
                {
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
                }

                openFileDialog.RestoreDirectory = false;
                openFileDialog.Title = "选择Logo图片";
                openFileDialog.Filter = "image files|*.jpg;*.png;*.bmp";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = openFileDialog.FileName;
                    if (string.IsNullOrEmpty(path))
                    {
                        MessageBox.Show("请选择要上传送的Logo图片。");
                        return;
                    }

                    var fileSize = DaldaNex.Helper.FilesHelper.GetFileSize(path);
                    // Files are rejected when the helper reports Unit of at least 2 and Size above
                    // 10, the case the message describes as larger than 10M.
                    if (fileSize.Unit >= 2 && fileSize.Size > 10)
                    {
                        MessageBox.Show("上传送的文件不能超过10M。");
                        return;
                    }

                    // The folder is remembered only for a file that passed the size check.
                    lastOpenPath = System.IO.Path.GetDirectoryName(path);
                    ShowFileThumbnail(path, sender);
                }
            }

        }

        /// <summary>
        /// 显示文件缩略图
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sender"></param>
        private void ShowFileThumbnail(string fileName, object sender)
        {
            string fileType = "image";
            // uploadlogopath is replaced by the thumbnail path whether or not that file exists;
            // when it is missing, the loading image is shown but the missing path is still what
            // CreateProject receives.
            uploadlogopath = FilesHelper.Instance.GetAttachedThumbnail(fileName, fileType);
            if (File.Exists(uploadlogopath))
            {
                BitmapImage img = ImageProcess.GetImageSource(uploadlogopath);
                LogoImage.ImageSource = img;

                return;
            }
            LogoImage.ImageSource = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/Loading.png"));
            return;
        }

        void datePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DatePicker open = sender as DatePicker;
            if (open == null)
            {
                return;
            }
            // Closes the calendar drop-down as soon as a date is picked.
            open.IsDropDownOpen = false;
        }

        void datePicker_DateValidationError(object sender, DatePickerDateValidationErrorEventArgs e)
        {
            MyMessageBox.Show("日期格式错误，请重新选择。");
        }
    }
}
