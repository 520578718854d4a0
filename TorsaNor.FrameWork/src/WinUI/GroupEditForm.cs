/*
 * Modal editor for a group's name, notice and introduction. ShowEditGroup fills the boxes from the
 * group and shows the dialog. The OK button runs Save, which sends the values to the server and
 * closes the form with OK only when the reply has code 0. On failure it shows the server's
 * description and keeps the form open.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Edits a group's name, notice and introduction and sends them to the IM server; OK only
    /// after the server accepted them.
    /// </summary>
    public class GroupEditForm : Form
    {
        private readonly TextBox nameBox = new TextBox(), notificationBox = new TextBox(), introBox = new TextBox();
        private IGroupBaseInfo group;

        public GroupEditForm()
        {
            Text = "编辑群组";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 140);
            string[] captions = { "群名称", "群公告", "群简介" };
            TextBox[] boxes = { nameBox, notificationBox, introBox };
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = captions[i], Location = new Point(12, 15 + i * 30), AutoSize = true });
                boxes[i].SetBounds(80, 12 + i * 30, 228, 21);
                Controls.Add(boxes[i]);
            }
            // OK carries no DialogResult, so clicking it does not close the form; only Save's
            // success callback does.
            var ok = new Button { Text = "确定", Location = new Point(152, 105) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(233, 105) };
            ok.Click += (s, e) => Save();
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// 编辑群组资料，保存成功时返回OK。
        /// </summary>
        public DialogResult ShowEditGroup(IGroupBaseInfo group)
        {
            this.group = group;
            nameBox.Text = group.Name;
            // The notice is available only when the group also implements IGroupDetailInfo;
            // otherwise the box starts empty.
            notificationBox.Text = (group as IGroupDetailInfo)?.Notification;
            introBox.Text = group.Intro;
            return ShowDialog();
        }

        private void Save()
        {
            // All three fields are sent every time, changed or not, keyed by these field names.
            var args = new Dictionary<string, object>
            {
                ["groupID"] = group.Id,
                ["Name"] = nameBox.Text,
                ["Notification"] = notificationBox.Text,
                ["Introduction"] = introBox.Text,
            };
            IMApp.Instance.GroupModifyGroupInfo(args, result =>
            {
                if (result.Code == 0)
                    DialogResult = DialogResult.OK;
                else
                    MessageBox.Show(result.Description, "提示");
            });
        }
    }
}
