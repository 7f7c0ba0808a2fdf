/*
 * Provides an organization tree window for picking people to invite. The data and selection state
 * live in an OriganizationViewModel read from DataContext. On load the window asks the view model
 * to build the tree, then sets a flag. The company combo box handler checks that flag, so
 * selection changes raised during startup start no query. Picking a company reloads data for the
 * branch department with that name. The search button or the Enter key passes the query to
 * SearchDatas. The login page's close event also closes the window.
 */
using DaldaNex.Controls;
using DaldaNex.Database;
using DaldaNex.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaNex.Dialogs
{
    public partial class OriganizationTreeDialog : Window
    {
        /// <summary>
        /// Becomes true only at the end of Self_Loaded; until then
        /// companyCombox_SelectedIndexChanged returns at once.
        /// </summary>
        private bool isWindowLoaded;

        public OriganizationTreeDialog()
        {
            InitializeComponent();
            this.Loaded += (new RoutedEventHandler(Self_Loaded));
            Global.LoginPage.CloseEvent += LoginPage_CloseEvent;
        }

        void LoginPage_CloseEvent()
        {
            this.Close();
        }

        /// <summary>
        /// Null when DataContext is unset or not an OriganizationViewModel.
        /// </summary>
        private OriganizationViewModel ViewModel
        {
            get { return this.DataContext as OriganizationViewModel; }
        }

        private void Self_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
                this.ViewModel.InitializeTree();
            this.isWindowLoaded = true;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // OK keeps the window open and shows a prompt until HasSelectedPersons is true;
                // with no view model, nothing happens.
                if (!this.ViewModel.HasSelectedPersons)
                {
                    MyMessageBox.Show("请选择您要邀请的人员", "", "");
                }
                else
                    this.Close();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseBtn_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void companyCombox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.isWindowLoaded)
                return;
            try
            {
                // Puts back the placeholder hint, which SearchButton_Click treats the same as an
                // empty query.
                this.searchControl.TipText = "姓名\\手机号";

                string stype = this.companyCombox.SelectedItem.ToString();
                if (string.IsNullOrEmpty(stype))
                    return;

                // Finds the department by display name in the static BranchCompanys list; any
                // exception in this block is caught and logged below.
                Department department = OriganizationViewModel.Call.BranchCompanys.FirstOrDefault(it => it.Name == stype);
                this.ViewModel.QueryDataObjects(department.DepId);
            }
            catch (Exception ex)
            {
                Global.Log.Error("Load origanization failed, reason: " + ex.Message);
            }
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter reuses the button handler, passing nulls that it never reads.
            if (e.Key == Key.Return)
                SearchButton_Click(null, null);
        }
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            string text = this.searchControl.text.Text.Trim();
            // Placeholder text counts as no query, so SearchDatas receives an empty string.
            if (string.IsNullOrEmpty(text) || text == "姓名\\手机号")
            {
                this.ViewModel.SearchDatas("");
            }
            else
            {
                this.ViewModel.SearchDatas(text);
            }
        }
    }
}
