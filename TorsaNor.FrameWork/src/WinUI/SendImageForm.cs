/*
 * Modal preview of an image with Send and Cancel buttons; the caller sends only when ShowDialog
 * returns OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Previews an image before it is sent; OK means send.
    /// </summary>
    public class SendImageForm : Form
    {
        public SendImageForm(Image image)
        {
            Text = "发送图片";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 400);
            var ok = new Button { Text = "发送", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var bar = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            bar.Controls.AddRange(new Control[] { ok, cancel });
            // The picture is added before the bottom bar because docking runs from the last added
            // control backwards. The bar takes the bottom first and the picture fills what is
            // left.
            Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Fill });
            Controls.Add(bar);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
