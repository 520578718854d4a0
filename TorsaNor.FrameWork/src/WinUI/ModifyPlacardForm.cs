/*
 * Modal dialog for a new group notice. A label names the editing user, a multi-line box takes the
 * text, and ShowForm returns that text with the dialog result.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Asks for a new group notice, written by the given user.
    /// </summary>
    public class ModifyPlacardForm : Form
    {
        private readonly TextBox placardBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Location = new Point(12, 32), Size = new Size(296, 120) };

        public ModifyPlacardForm(UserProfile user)
        {
            Text = "修改群公告";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 195);
            // The nickname is preferred, and the user id is used only when the nickname is null.
            // An empty nickname shows as empty, and with no user the label shows only its caption.
            var editor = new Label { Text = "编辑人：" + (user?.NickName ?? user?.UserID), Location = new Point(12, 10), AutoSize = true };
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(152, 162) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(233, 162) };
            Controls.AddRange(new Control[] { editor, placardBox, ok, cancel });
            CancelButton = cancel;
        }

        /// <summary>
        /// 显示窗体，返回输入的群公告。
        /// </summary>
        public DialogResult ShowForm(out string placard)
        {
            // The text is returned whatever button closed the dialog, so callers check for OK
            // first.
            var result = ShowDialog();
            placard = placardBox.Text;
            return result;
        }
    }
}
