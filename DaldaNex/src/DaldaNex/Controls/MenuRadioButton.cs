using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 主菜单按钮，Content 是菜单标题
    /// </summary>
    public class MenuRadioButton : RadioButton
    {
    }
}
