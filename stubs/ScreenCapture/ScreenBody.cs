// Replaces ScreenBody of the outside screen-capture library (_SCREEN_CAPTURE): a full-screen form
// showing a screen image; the user drags a region, which is saved to an image file whose path is
// handed to onSendImg. Right button or Esc cancels.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace _SCREEN_CAPTURE
{
    public class ScreenBody : Form
    {
        /// <summary>
        /// Raised with the path of the saved image once a region has been chosen.
        /// </summary>
        public event Action<string> onSendImg;

        private Point start;
        private Rectangle region;
        private bool dragging;

        public ScreenBody()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            TopMost = true;
            ShowInTaskbar = false;
            DoubleBuffered = true;
            KeyPreview = true;
            Cursor = Cursors.Cross;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Close();
                return;
            }
            start = e.Location;
            region = Rectangle.Empty;
            dragging = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!dragging)
                return;
            region = Rectangle.FromLTRB(Math.Min(start.X, e.X), Math.Min(start.Y, e.Y), Math.Max(start.X, e.X), Math.Max(start.Y, e.Y));
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!dragging)
                return;
            dragging = false;
            // A click without a drag chooses nothing; the user can drag again.
            if (region.Width < 2 || region.Height < 2 || BackgroundImage == null)
                return;
            string path = SaveRegion();
            Close();
            if (onSendImg != null)
                onSendImg(path);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (region.Width > 0 && region.Height > 0)
            {
                using (Pen pen = new Pen(Color.Red, 2))
                {
                    e.Graphics.DrawRectangle(pen, region);
                }
            }
        }

        /// <summary>
        /// The form covers the image at its own size, so form coordinates are image coordinates.
        /// </summary>
        private string SaveRegion()
        {
            string path = Path.Combine(Path.GetTempPath(), "capture_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png");
            using (Bitmap bmp = new Bitmap(region.Width, region.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.DrawImage(BackgroundImage, new Rectangle(0, 0, region.Width, region.Height), region, GraphicsUnit.Pixel);
                }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
