/*
 * Fills the combo box with category names fetched by HttpWebQuestionITSM.Call.GetQuestionITSMType,
 * in the same order as types, so a selected index maps back to its entry. OK stores that entry's
 * Value and sets Result to OK. Result stays Cancel on every other way out.
 */
using System.Collections.Generic;
using System.Windows;
using DaldaNex.BaseClass;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// 问题转 ITSM：选择工单类别
    /// </summary>
    public partial class QuestionISTMDialog : Window
    {
        private List<QestionITSMType> types;
        public MessageBoxResult Result { get; private set; }
        public string SelectedType { get; private set; }

        public QuestionISTMDialog()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            Result = MessageBoxResult.Cancel;
            // The type classes hold fields, which bindings cannot read, so the names are listed.
            types = HttpWebQuestionITSM.Call.GetQuestionITSMType();
            foreach (QestionITSMType type in types)
            {
                typeCombox.Items.Add(type.Name);
            }
            typeCombox.SelectedIndex = 0;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the index is -1, so the check avoids indexing types and shows
            // a prompt instead of closing.
            QestionITSMType type = typeCombox.SelectedIndex >= 0 ? types[typeCombox.SelectedIndex] : null;
            if (type == null)
            {
                MyMessageBox.Show("请选择工单类别！", "", "");
                return;
            }
            SelectedType = type.Value;
            Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
