/*
 * Modal dialog for editing the current user's nickname and face picture. The private constructor
 * fills the boxes from the profile, and a click on the picture lets the user pick an image file
 * whose path is kept. ShowForm reads both values after OK and sends each changed one to the IM
 * server as its own request. It updates the local profile and calls the action only when the
 * server answers with code 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Lets the user change the own nickname and face; each accepted change updates the profile
    /// and calls the given action.
    /// </summary>
    public class ChatAccountSetForm : Form
    {
        private readonly PictureBox faceBox = new PictureBox { Location = new Point(12, 12), Size = new Size(64, 64), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Hand };
        private readonly TextBox nickBox = new TextBox { Location = new Point(140, 12), Width = 168 };
        /// <summary>
        /// Stays null unless a file was chosen, which is how ShowForm tells that the face should be
        /// changed.
        /// </summary>
        private string facePath;

        private ChatAccountSetForm(UserProfile user)
        {
            Text = "帐号设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 120);
            faceBox.Image = user.Face;
            nickBox.Text = user.NickName;
            faceBox.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "图像文件|*.bmp;*.jpg;*.jpeg;*.gif;*.png" })
                {
                    // Cancelling the file dialog keeps the previous picture and path.
                    if (dialog.ShowDialog() != DialogResult.OK) return;
                    facePath = dialog.FileName;
                    faceBox.ImageLocation = facePath;
                }
            };
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(152, 87) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(233, 87) };
            Controls.AddRange(new Control[] { faceBox, new Label { Text = "昵称", Location = new Point(90, 15), AutoSize = true }, nickBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// 修改当前用户的昵称和头像，修改成功后调用 action。
        /// </summary>
        public static void ShowForm(UserProfile user, IM im, Action action)
        {
            // The values are copied out inside the using block because the form is disposed right
            // after it.
            string nickName, facePath;
            using (var form = new ChatAccountSetForm(user))
            {
                if (form.ShowDialog() != DialogResult.OK) return;
                nickName = form.nickBox.Text;
                facePath = form.facePath;
            }
            // Nickname and face go as separate requests. When both change, the action can run
            // twice, once per successful reply, in whatever order the replies arrive.
            if (nickName != user.NickName)
                im.ModifyUserInfo(user.UserID, new Dictionary<string, object> { ["NickName"] = nickName }, args =>
                {
                    if (args.Code != 0) return;
                    user.NickName = nickName;
                    action?.Invoke();
                });
            if (facePath != null)
                im.ModifyUserFace(user.UserID, facePath, args =>
                {
                    if (args.Code != 0) return;
                    user.Face = Image.FromFile(facePath);
                    action?.Invoke();
                });
        }
    }
}
