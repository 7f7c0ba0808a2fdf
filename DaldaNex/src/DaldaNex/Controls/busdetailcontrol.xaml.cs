/*
 * Shows a business record's details and decides which number and type rows are visible. On Loaded
 * it shows the header panel only when IsDefaultStyle is true. LoadPageElementVisibility then reads
 * the record held by the static AskBusinessViewModel.Call, not the BusinessDetail dependency
 * property, and sets the visibility of the number row, the base-type row and two grids from the
 * record's VersionNo and BusinessBaseType. This runs only once per Loaded, so later changes to the
 * view model's record do not update the layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DaldaNex.DataModel;

namespace DaldaNex.Controls
{
    /// <summary>
    /// BusDetailControl.xaml 的交互逻辑
    /// </summary>
    public partial class BusDetailControl : UserControl
    {

        public BusinessInfo BusinessDetail
        {
            get { return (BusinessInfo)GetValue(BusinessInfoProperty); }
            set { SetValue(BusinessInfoProperty, value); }
        }

        /// <summary>
        /// Registered under the name "BusinessDetail" with no default value or change callback, so
        /// setting it does not rerun the visibility logic.
        /// </summary>
        public static readonly DependencyProperty BusinessInfoProperty =
            DependencyProperty.Register("BusinessDetail", typeof(BusinessInfo), typeof(BusDetailControl));


        /// <summary>
        /// Plain property, not a dependency property: it is read only in the Loaded handler, so it
        /// must be set before the control loads, such as in markup, to take effect.
        /// </summary>
        public bool IsDefaultStyle { get; set; }

        public BusDetailControl()
        {
            InitializeComponent();
            this.Loaded += BusDetailControl_Loaded;
        }
        private void BusDetailControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.spHerder.Visibility = IsDefaultStyle ? Visibility.Visible : Visibility.Collapsed;
            LoadPageElementVisibility();
        }


        private void LoadPageElementVisibility()
        {
            if (ViewModels.AskBusinessViewModel.Call.BusinessDetail != null)
            {
                // VersionNo "0" shows the number row but hides the base-type row and both grids,
                // and tbNoText keeps its existing text; a null VersionNo would throw here.
                if (ViewModels.AskBusinessViewModel.Call.BusinessDetail.VersionNo.Equals("0"))
                {
                    this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                    this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                    gdHD.Visibility = Visibility.Collapsed;
                    gdNB.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Base type "1" labels the number 商机编号 and shows tbHKNo and gdHD; "0" labels
                    // it ICT项目编号 and shows tbICTNo and gdNB; any other non-null value hides every
                    // row and grid, as when no record exists.
                    if (ViewModels.AskBusinessViewModel.Call.BusinessDetail.BusinessBaseType.Equals("1"))
                    {
                        this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                        this.tbHKNo.Visibility = Visibility.Visible;
                        this.tbICTNo.Visibility = Visibility.Collapsed;
                        this.tbNoText.Text = "商机编号";

                        this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Visible;
                        gdHD.Visibility = Visibility.Visible;
                        gdNB.Visibility = Visibility.Collapsed;
                    }
                    else if (ViewModels.AskBusinessViewModel.Call.BusinessDetail.BusinessBaseType.Equals("0"))
                    {
                        this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Visible;
                        this.tbHKNo.Visibility = Visibility.Collapsed;
                        this.tbICTNo.Visibility = Visibility.Visible;
                        this.tbNoText.Text = "ICT项目编号";

                        this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Visible;
                        gdHD.Visibility = Visibility.Collapsed;
                        gdNB.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                        this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                        gdHD.Visibility = Visibility.Collapsed;
                        gdNB.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                this.bdBusinessNo.Visibility = this.gdBusinessNo.Visibility = Visibility.Collapsed;
                this.bdBusinessBaseType.Visibility = this.gdBusinessBaseType.Visibility = Visibility.Collapsed;
                gdHD.Visibility = Visibility.Collapsed;
                gdNB.Visibility = Visibility.Collapsed;
            }
        }
    }
}
