/*
 * Adds a bindable IconSource image to a standard radio button, registered as a dependency property
 * so a style or template can bind to it; the null metadata gives it a null default and no change
 * callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 带图标的单选按钮，图标由样式 RadioButtonStyle0 显示
    /// </summary>
    public class YwRadioButton : RadioButton
    {
        public static readonly DependencyProperty IconSourceProperty
            = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(YwRadioButton), null);

        public ImageSource IconSource
        {
            get { return (ImageSource)this.GetValue(IconSourceProperty); }
            set { this.SetValue(IconSourceProperty, value); }
        }
    }
}
