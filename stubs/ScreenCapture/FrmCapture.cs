// Replaces FrmCapture of the outside screen-capture library (_SCREEN_CAPTURE): takes a picture of
// the whole (virtual) screen when shown, then lets the user choose a region as ScreenBody does.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _SCREEN_CAPTURE
{
    public class FrmCapture : ScreenBody
    {
        protected override void OnLoad(EventArgs e)
        {
            Rectangle screen = SystemInformation.VirtualScreen;
            Bitmap image = new Bitmap(screen.Width, screen.Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
            }
            BackgroundImage = image;
            Bounds = screen;
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The picture was taken here, so it is released here.
            if (BackgroundImage != null)
                BackgroundImage.Dispose();
            base.OnFormClosed(e);
        }
    }
}
