/*
 * Registers attached properties that let a button, or any element above it in the tree, carry five
 * state icons (default, hover, disabled, checked, pressed) and an image-and-text layout choice.
 * Every property is registered to inherit, so a value set on a container flows down to descendant
 * elements unless one of them sets its own value. Each property has a static Get/Set pair that
 * throws ArgumentNullException for a null target and otherwise reads or writes the value on that
 * element.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DaldaNex.Helper
{
    /// <summary>
    /// CRM 自定义按钮中的公共属性类
    /// </summary>
    public static class ButtonHelper
    {
        /// <summary>
        /// The icon properties are registered with no explicit default value, so reading one that
        /// was never set anywhere up the tree gives null, and callers must handle that.
        /// </summary>
        public static readonly DependencyProperty ButtonIconDefaultProperty = DependencyProperty.RegisterAttached("ButtonIconDefault", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata() { Inherits = true });
        /// <summary>
        /// Returns the effective value, which may come from an ancestor through inheritance rather
        /// than from obj itself.
        /// </summary>
        public static ImageSource GetButtonIconDefault(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ImageSource)obj.GetValue(ButtonIconDefaultProperty);
        }
        /// <summary>
        /// Writes a local value on obj, which takes priority over any inherited value; null is
        /// accepted as the value, and the descendants of obj then inherit that null.
        /// </summary>
        public static void SetButtonIconDefault(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(ButtonIconDefaultProperty, value);
        }

        public static readonly DependencyProperty ButtonIconHoverProperty = DependencyProperty.RegisterAttached("ButtonIconHover", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata() { Inherits = true });
        public static ImageSource GetButtonIconHover(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ImageSource)obj.GetValue(ButtonIconHoverProperty);
        }
        public static void SetButtonIconHover(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(ButtonIconHoverProperty, value);
        }

        /// <summary>
        /// The disabled, checked and pressed icons are registered the same way, and nothing in this
        /// class falls back to the default icon, so each state needs its own value set somewhere in
        /// the tree.
        /// </summary>
        public static readonly DependencyProperty ButtonIconDisabledProperty = DependencyProperty.RegisterAttached("ButtonIconDisabled", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata() { Inherits = true });
        public static ImageSource GetButtonIconDisabled(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ImageSource)obj.GetValue(ButtonIconDisabledProperty);
        }
        public static void SetButtonIconDisabled(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(ButtonIconDisabledProperty, value);
        }

        public static readonly DependencyProperty ButtonIconCheckedProperty = DependencyProperty.RegisterAttached("ButtonIconChecked", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata() { Inherits = true });

        public static ImageSource GetButtonIconChecked(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ImageSource)obj.GetValue(ButtonIconCheckedProperty);
        }

        public static void SetButtonIconChecked(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(ButtonIconCheckedProperty, value);
        }

        public static readonly DependencyProperty ButtonIconPressedProperty = DependencyProperty.RegisterAttached("ButtonIconPressed", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata() { Inherits = true });
        public static ImageSource GetButtonIconPressed(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ImageSource)obj.GetValue(ButtonIconPressedProperty);
        }

        public static void SetButtonIconPressed(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(ButtonIconPressedProperty, value);
        }

        /// <summary>
        /// 提供按钮的图片和文本的本地默认左右排版方式
        /// </summary>
        public static readonly DependencyProperty ContentPlacementProperty = DependencyProperty.RegisterAttached("ContentPlacement", typeof(ContentPlacement), typeof(ButtonHelper), new FrameworkPropertyMetadata(ContentPlacement.ImageLeftTextRight, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Unlike the icon properties, ContentPlacement has a registered default of
        /// ImageLeftTextRight, so this getter returns that value when nothing up the tree sets it;
        /// the unboxing cast matches the registered enum type.
        /// </summary>
        public static ContentPlacement GetContentPlacement(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ContentPlacement)obj.GetValue(ContentPlacementProperty);
        }

        /// <summary>
        /// Because the property inherits, setting it on a panel changes the layout for every
        /// descendant element that has no local value of its own.
        /// </summary>
        public static void SetContentPlacement(DependencyObject obj, ContentPlacement value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(ContentPlacementProperty, value);
        }
    }
}
