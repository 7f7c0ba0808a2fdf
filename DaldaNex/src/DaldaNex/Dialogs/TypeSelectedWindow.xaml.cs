/*
 * A dialog that offers a single-choice list of dictionary entries for the text box it was created
 * with. The text box's Name picks the heading and the list, and each entry becomes a radio button
 * row. The text and value of the most recently checked row are kept in fields. OK raises
 * OnSelectTypeOpDone with that text, that value and the text box name, then closes the window.
 * Close and Cancel close the window without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DaldaNex.DataModel;
using DaldaNex.Helper;


namespace DaldaNex.Dialogs
{
    public partial class TypeSelectedWindow : Window
    {
        /// <summary>
        /// Holds the source TextBox's Name and is passed back as the third event argument, so one
        /// handler can tell which field the choice belongs to.
        /// </summary>
        public String CurrentType { get; set; }
        public delegate void OnSelectTypeOpDoneHandle(string text, string typeValue, string currentType);
        public event OnSelectTypeOpDoneHandle OnSelectTypeOpDone;
        /// <summary>
        /// Both start empty, so pressing OK before any row is checked reports empty text and an
        /// empty value.
        /// </summary>
        private String currentText = String.Empty;
        private String currentValue = String.Empty;

        public TypeSelectedWindow(TextBox tb)
        {
            InitializeComponent();
            LoadTypeItmes(tb);
        }

        /// <summary>
        /// 加载战机类型
        /// </summary>
        private void LoadTypeItmes(TextBox tb)
        {
            // These are the default dimensions; only tbImportance overrides them. They must be set
            // before the rows are built, because CreatTypeDockPanel sizes each text block from
            // this.Width.
            this.Width = 300;
            this.Height = 400;
            CurrentType = tb.Name;
            List<BusinessCommonType> tList = new List<BusinessCommonType>();
            // A name that matches no case leaves tList empty and the heading unchanged, so the
            // dialog shows no choices.
            switch (tb.Name)
            {
                case "tbCustomerIndustry": //客户主行业类型
                    lbTypeName.Content = "客户行业类型";
                    tList = DictionaryHelper.CustomerIndustryTypeList;
                    break;
                case "tbBusinessCoverArea":
                    lbTypeName.Content = "业务覆盖地区";
                    tList = DictionaryHelper.BusinessCoverAreaTypeList;
                    break;
                case "tbContactorType":
                    lbTypeName.Content = "联系人类型";
                    tList = DictionaryHelper.ContactorTypeList;
                    break;
                case "tbBusinessProjectType":
                    lbTypeName.Content = "项目业务类型";
                    tList = DictionaryHelper.BusinessProjectTypeList;
                    break;
                case "tbImportance":
                    lbTypeName.Content = "重要程度";
                    // The wider window also widens every text block, because each block's width is
                    // Width - 60: 450 gives 390, against 240 for the default 300.
                    this.Width = 450;
                    this.Height = 400;
                    tList = DictionaryHelper.ImportanceTypeList;
                    break;
                case "tbBusinessType":
                    lbTypeName.Content = "业务种类";
                    tList = DictionaryHelper.BusinessTypeList;
                    break;
                case "tbProjectModleType":
                    lbTypeName.Content = "项目模式类别";
                    tList = DictionaryHelper.ProjectModleTypeList;
                    break;
                case "tbProjectType":
                    lbTypeName.Content = "项目分类";
                    tList = DictionaryHelper.ProjectTypeList;
                    break;
                case "tbProjectProperty":
                    lbTypeName.Content = "项目属性";
                    tList = DictionaryHelper.ProjectPropertyList;
                    break;
                case "tbBusinessStatue":
                    lbTypeName.Content = "商机状态";
                    tList = DictionaryHelper.BusinessStatueTypeList;
                    break;
                case "tbJYDY":
                    lbTypeName.Content = "经营单元";
                    tList = DictionaryHelper.BusinessUnitSource.BusinessUnitList;
                    break;
            }
            LoadSelectItmes(tList);

        }
        private void LoadSelectItmes(List<BusinessCommonType> tempTypeList)
        {
            // The panel is cleared first, so loading again does not duplicate rows.
            SPType.Children.Clear();
            if (tempTypeList.Count > 0)
            {
                for (int i = 0; i < tempTypeList.Count; i++)
                {
                    DockPanel dock = new DockPanel();
                    dock = CreatTypeDockPanel(tempTypeList[i].Value, tempTypeList[i].DisplayText);
                    // On a freshly cleared panel, inserting at index i is the same as appending,
                    // so rows keep the list's order.
                    SPType.Children.Insert(i, dock);
                }
            }
        }

        /// <summary>
        /// 创建战机类型点击控件
        /// </summary>
        private DockPanel CreatTypeDockPanel(string value,string typeText)
        {
            DockPanel dock = new DockPanel();
            dock.Style = this.Resources["DPStyle"] as Style;
            //radio button
            RadioButton rd = new RadioButton();
            rd.Margin = new Thickness(0, 4, 0, 0);
            rd.Width = rd.Height = 15;
            rd.HorizontalAlignment = HorizontalAlignment.Left;
            rd.VerticalAlignment = VerticalAlignment.Top;
            // All rows share one GroupName, so checking one row unchecks the others and at most
            // one value is selected.
            rd.GroupName = "RB";

            // The value travels in Tag, while the display text is read back from the sibling
            // TextBlock when the button is checked.
            rd.Tag = value;
            rd.Checked += Radion_Checked;
            // The child order matters: Radion_Checked expects the RadioButton at index 0 and the
            // TextBlock at index 1.
            dock.Children.Add(rd);

            //text
            TextBlock tBlock = new TextBlock();
            tBlock.Margin = new Thickness(10, 0, 0, 3);
            tBlock.FontSize = 14;
            tBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            tBlock.Text = typeText;
            // For example, the default 300-wide window gives 240-wide text blocks, and long
            // entries wrap inside that width.
            tBlock.Width = this.Width - 60;
            dock.Children.Add(tBlock);
            return dock;
        }
        private void Radion_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rd = sender as RadioButton;
            if (rd == null) { return; }
            // Only Checked is handled. The group guarantees that a newly checked row replaces the
            // stored pair, so the fields always describe the last row clicked.
            currentValue = rd.Tag.ToString();
            currentText = ((rd.Parent as DockPanel).Children[1] as TextBlock).Text;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, OK neither reports the choice nor closes the window; when there
            // is a subscriber, the window closes only after the handlers return.
            if (OnSelectTypeOpDone != null)
            {
                OnSelectTypeOpDone(currentText, currentValue, CurrentType);
                this.Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
