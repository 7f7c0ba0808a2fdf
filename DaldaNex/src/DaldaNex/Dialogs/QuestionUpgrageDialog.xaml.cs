/*
 * Lists the upgrade types fetched by HttpWebQuestionUpgrade.Call.GetQuestionUpgradeType, keeping
 * the combo box order equal to the order of types. OK needs both a type and a non-blank reason,
 * then sets SelectedType, Reason and Result to OK. Closing any other way leaves Result at Cancel
 * and the strings null.
 */
using System.Collections.Generic;
using System.Windows;
using DaldaNex.BaseClass;

namespace DaldaNex.Dialogs
{
    /// <summary>
    /// 问题升级：选择升级类型并填写理由
    /// </summary>
    public partial class QuestionUpgrageDialog : Window
    {
        private List<QestionUpgradeType> types;
        public MessageBoxResult Result { get; private set; }
        public string SelectedType { get; private set; }
        public string Reason { get; private set; }

        public QuestionUpgrageDialog()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            Result = MessageBoxResult.Cancel;
            // The type classes hold fields, which bindings cannot read, so the names are listed.
            types = HttpWebQuestionUpgrade.Call.GetQuestionUpgradeType();
            foreach (QestionUpgradeType type in types)
            {
                typeCombox.Items.Add(type.Name);
            }
            typeCombox.SelectedIndex = 0;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            QestionUpgradeType type = typeCombox.SelectedIndex >= 0 ? types[typeCombox.SelectedIndex] : null;
            // The reason is trimmed before the check, so text of only spaces counts as empty and
            // the dialog stays open with a prompt.
            if (type == null || string.IsNullOrEmpty(reasonText.Text.Trim()))
            {
                MyMessageBox.Show("请选择升级类型并填写升级理由！", "", "");
                return;
            }
            SelectedType = type.Value;
            // The reason is trimmed again when stored, so Reason never has leading or trailing
            // spaces.
            Reason = reasonText.Text.Trim();
            Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
