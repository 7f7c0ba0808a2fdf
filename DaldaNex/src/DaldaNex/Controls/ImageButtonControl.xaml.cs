/*
 * Image-only button that swaps its picture while pressed and raises Clicked when the left button
 * is released after a press on it. The pressed flag ties the three mouse handlers together, and
 * leaving the control cancels the press, so a release elsewhere does not click.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 图片按钮：平时显示 ImageSource，按下时显示 PressImageSource，松开时发出 Clicked
    /// </summary>
    public partial class ImageButtonControl : UserControl
    {
        private ImageSource imageSource;
        private bool pressed;

        public event ImageButtonControlClickEventHandler Clicked;

        public ImageButtonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 平时显示的图片
        /// </summary>
        public ImageSource ImageSource
        {
            get { return imageSource; }
            set
            {
                imageSource = value;
                // While pressed, a new ImageSource is only stored. It appears on release or on
                // leave.
                if (!pressed)
                {
                    img.Source = value;
                }
            }
        }

        /// <summary>
        /// 按下时显示的图片，为空时按下仍显示 ImageSource
        /// </summary>
        public ImageSource PressImageSource
        {
            get;
            set;
        }

        // The mouse events are left unhandled, so handlers that the pages attach to the
        // control's own mouse events still run.
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pressed = true;
            if (PressImageSource != null)
            {
                img.Source = PressImageSource;
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a matching press on this control raises nothing, for example a
            // drag that started outside.
            if (!pressed)
            {
                return;
            }
            pressed = false;
            img.Source = imageSource;
            if (Clicked != null)
            {
                Clicked(this);
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving resets the press, so moving out and back in before releasing does not count
            // as a click.
            pressed = false;
            img.Source = imageSource;
        }
    }
}
