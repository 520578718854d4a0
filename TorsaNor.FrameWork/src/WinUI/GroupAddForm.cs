/*
 * Modal dialog that collects three strings for a new group. MainForm2.CreateGroup shows it through
 * ShowForm and passes the values to the IM server.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Asks for the id, name and introduction of a new group.
    /// </summary>
    public class GroupAddForm : Form
    {
        private readonly TextBox idBox = new TextBox(), nameBox = new TextBox(), notificationBox = new TextBox();

        public GroupAddForm()
        {
            Text = "创建群组";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 140);
            string[] captions = { "群ID", "群名称", "群简介" };
            TextBox[] boxes = { idBox, nameBox, notificationBox };
            // Each row sits 30 pixels below the previous one. For i = 2 the label is at y 75 and
            // its box at y 72, which leaves the buttons at y 105 below the third row.
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = captions[i], Location = new Point(12, 15 + i * 30), AutoSize = true });
                boxes[i].SetBounds(80, 12 + i * 30, 228, 21);
                Controls.Add(boxes[i]);
            }
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(152, 105) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(233, 105) };
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// 显示窗体，返回输入的群ID、群名称和群简介。
        /// </summary>
        public DialogResult ShowForm(out string id, out string name, out string notification)
        {
            // The texts are read after the dialog closes, whatever its result, so a caller must
            // check for OK before using them. ShowForm does not dispose the form.
            var result = ShowDialog();
            id = idBox.Text;
            name = nameBox.Text;
            notification = notificationBox.Text;
            return result;
        }
    }
}
