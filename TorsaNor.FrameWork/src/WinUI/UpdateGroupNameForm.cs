/*
 * Small modal dialog with one text box for a group name, where Enter accepts and Esc cancels.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Asks for a new group name.
    /// </summary>
    public class UpdateGroupNameForm : Form
    {
        private readonly TextBox nameBox = new TextBox { Location = new Point(80, 12), Width = 228 };

        public UpdateGroupNameForm()
        {
            Text = "修改群名称";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 80);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(152, 45) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(233, 45) };
            Controls.AddRange(new Control[] { new Label { Text = "群名称", Location = new Point(12, 15), AutoSize = true }, nameBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// 显示窗体，返回输入的群名称。
        /// </summary>
        public DialogResult ShowForm(out string name)
        {
            // The name is read after the dialog closes, whatever the result, so callers test for
            // OK before using it. The form is left for the caller to dispose.
            var result = ShowDialog();
            name = nameBox.Text;
            return result;
        }
    }
}
