/*
 * Code-behind only builds the mask from its XAML and has no logic.
 */
using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 加载遮罩：盖住下面的内容并显示忙碌提示
    /// </summary>
    public partial class LoadingMask : UserControl
    {
        public LoadingMask()
        {
            InitializeComponent();
        }
    }
}
