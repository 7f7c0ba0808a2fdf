/*
 * Button that, after the normal Click processing, also raises its own Clicked event with itself as
 * the argument.
 */
using System.Windows.Controls;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 文字功能按钮，点击时发出 Clicked
    /// </summary>
    public class FunctionButton : Button
    {
        public event ImageButtonControlClickEventHandler Clicked;

        /// <summary>
        /// 按钮上的文字，与 Content 是同一个值
        /// </summary>
        public string MyContent
        {
            // Returns null when Content is not a string.
            get { return Content as string; }
            set { Content = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
