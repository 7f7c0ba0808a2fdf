/*
 * Draws a ring of eight small dots on the canvas and spins the whole canvas through one
 * RotateTransform, so the dots never move relative to each other. The constructor attaches that
 * transform and lays out the dots. Each setter stores its value and then rebuilds every dot from
 * scratch. Active starts an endless one-second turn from 0 to 360 degrees, and Stop removes it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace DaldaNex.Controls
{
    /// <summary>
    /// 等待动画：一圈圆点绕中心旋转，Active 开始，Stop 停止
    /// </summary>
    public partial class WaitingControl : UserControl
    {
        private const int PointCount = 8;
        /// <summary>
        /// A single transform is kept for the control's whole life, so Active and Stop animate the
        /// same object that the constructor put on the canvas.
        /// </summary>
        private readonly RotateTransform rotate = new RotateTransform();
        private double pointSize = 4;
        private double rotateX = -5;
        private double rotateY = -10;
        private Brush pointBrush = Brushes.Gray;

        public WaitingControl()
        {
            InitializeComponent();
            canvas.RenderTransform = rotate;
            LayoutPoints();
        }

        /// <summary>
        /// 开始旋转
        /// </summary>
        public void Active()
        {
            DoubleAnimation animation = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1));
            animation.RepeatBehavior = RepeatBehavior.Forever;
            rotate.BeginAnimation(RotateTransform.AngleProperty, animation);
        }

        /// <summary>
        /// 停止旋转
        /// </summary>
        public void Stop()
        {
            // Passing null removes the animation from Angle. The angle then returns to its base
            // value, which is 0 here because no code sets it, instead of freezing where it was.
            rotate.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        /// <summary>
        /// 圆点的直径
        /// </summary>
        public void SetPointSize(double size)
        {
            pointSize = size;
            LayoutPoints();
        }

        /// <summary>
        /// 第一个圆点相对旋转中心的位置，其余圆点由它绕中心转出
        /// </summary>
        public void SetRotatePoint(double x, double y)
        {
            rotateX = x;
            rotateY = y;
            LayoutPoints();
        }

        /// <summary>
        /// 圆点的颜色
        /// </summary>
        public void setForground(Brush brush)
        {
            pointBrush = brush;
            LayoutPoints();
        }

        private void LayoutPoints()
        {
            // Clearing first keeps the count at PointCount; without it each setter call would add
            // eight more dots.
            canvas.Children.Clear();
            for (int i = 0; i < PointCount; i++)
            {
                double angle = 2 * Math.PI * i / PointCount;
                // Standard 2D rotation of (rotateX, rotateY) by angle. For i = 2 the angle is π/2,
                // so the default (-5, -10) maps to (10, -5).
                double x = rotateX * Math.Cos(angle) - rotateY * Math.Sin(angle);
                double y = rotateX * Math.Sin(angle) + rotateY * Math.Cos(angle);
                Ellipse point = new Ellipse();
                point.Width = pointSize;
                point.Height = pointSize;
                point.Fill = pointBrush;
                // Opacity rises from 1/8 on the first dot to 8/8 on the last, giving the fading
                // trail.
                point.Opacity = (i + 1.0) / PointCount;
                // Subtracting half the size centres each dot on its computed point instead of
                // hanging it from its top-left corner.
                Canvas.SetLeft(point, x - pointSize / 2);
                Canvas.SetTop(point, y - pointSize / 2);
                canvas.Children.Add(point);
            }
        }
    }
}
