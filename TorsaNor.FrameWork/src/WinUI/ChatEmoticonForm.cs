using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 表情选择窗：shows the emoji set at the given screen point; a click raises GetEmoticon and
    /// closes, as does leaving the window.
    /// </summary>
    public class ChatEmoticonForm : Form
    {
        /// <summary>
        /// 选中表情。
        /// </summary>
        public event Action<Emoji> GetEmoticon;

        public ChatEmoticonForm(int x, int y)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(x, y, 420, 192);
            BackColor = Color.White;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(4) };
            foreach (var emoji in Configuration.EmojiManager)
            {
                var box = new PictureBox { Image = emoji.Image, Size = new Size(28, 28), SizeMode = PictureBoxSizeMode.Zoom, Cursor = Cursors.Hand };
                box.Click += (s, e) =>
                {
                    GetEmoticon?.Invoke(emoji);
                    Close();
                };
                panel.Controls.Add(box);
            }
            Controls.Add(panel);
            Deactivate += (s, e) => Close();
        }
    }
}
