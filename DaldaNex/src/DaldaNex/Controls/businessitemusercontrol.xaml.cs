/*
 * Binds a list of BusinessInfo rows to a BusinessViewModelBase taken from DataContext and keeps
 * the selection in sync both ways. The view model's SelectedItemIndex drives list.SelectedIndex,
 * and a user selection is passed back through OnSelectionChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using DaldaNex.ViewModels;
using DaldaNex.DataModel;

namespace DaldaNex.Controls
{
    /// <summary>
    /// BusinessItemUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class BusinessItemUserControl : UserControl
    {
        #region 构造函数
        public BusinessItemUserControl()
        {
            InitializeComponent();
            this.Loaded += BusinessItemUserControl_Loaded;
        }

        private void BusinessItemUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the current index before subscribing, so an index set before the control
            // loaded is still selected.
            this.ViewModel_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedItemIndex"));// 手动调一次确保正确选中问题
            this.ViewModel.PropertyChanged += ViewModel_PropertyChanged;//挂入事件
        }
        #endregion

        private DaldaNex.ViewModels.BusinessViewModelBase ViewModel
        {
            get
            {
                try
                {
                    // A DataContext of another type fails the cast and is rethrown as a plain
                    // Exception carrying only the message; a null DataContext casts to null.
                    return (DaldaNex.ViewModels.BusinessViewModelBase)this.DataContext;
                }
                catch (Exception ex)
                {
                    throw new Exception("ViewModel:" + ex.Message);
                }

            }
        }

        /// <summary>
        /// 当模型数据变化时检验指标值的变化关系
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItemIndex")
            {
                // Setting SelectedIndex raises list_SelectionChanged when the index changes, which
                // reports the row back to the view model.
                this.list.SelectedIndex = this.ViewModel.SelectedItemIndex;// 选中指定行
            }
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                // Takes the first added BusinessInfo; when nothing of that type was added, null is
                // passed on.
                BusinessInfo entity = e.AddedItems.OfType<BusinessInfo>().FirstOrDefault();
                this.ViewModel.OnSelectionChanged(entity);
            }
        }
    }
}
