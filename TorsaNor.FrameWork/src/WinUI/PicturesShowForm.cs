/*
 * Shows one picture in a window filled by a black, zoomed picture box; the picture loads in the
 * background, showing a loading image meanwhile and a failure image if loading fails.
 */
using System.Drawing;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Shows one picture, loaded in the background from an url or a local path.
    /// </summary>
    public class PicturesShowForm : Form
    {
        private readonly PictureBox pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };

        public PicturesShowForm()
        {
            Text = "查看图片";
            StartPosition = FormStartPosition.CenterScreen;
            pictureBox.InitialImage = Properties.Resources.loading;
            pictureBox.ErrorImage = Properties.Resources.load_failure;
            Controls.Add(pictureBox);
        }

        /// <summary>
        /// 显示已发送图片消息的原图。
        /// </summary>
        public void ShowImage(IImageMessageBody body)
        {
            // Prefers the original image's url and falls back to the thumbnail's when it is null
            // or empty, passing the chosen one through GetAttachmentUri.
            ShowImage(IMApp.Instance.GetAttachmentUri(string.IsNullOrEmpty(body.OrigUrl) ? body.ThumbUrl : body.OrigUrl));
        }

        /// <summary>
        /// 显示指定地址（url或本地路径）的图片。
        /// </summary>
        public void ShowImage(string location)
        {
            // LoadAsync returns at once, so the form appears while the picture is still loading.
            pictureBox.LoadAsync(location);
            Show();
        }
    }
}
