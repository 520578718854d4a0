/*
 * Fixed-size modal box showing a name and version. Its single OK button is both the accept and the
 * cancel button, so Enter and Esc both close it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Shows the name and version of the running client.
    /// </summary>
    public class AboutUsForm : Form
    {
        public AboutUsForm()
        {
            Text = "关于我们";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 100);
            // Name and version come from the assembly that contains this form, so they describe
            // the framework library rather than the start-up executable.
            var name = typeof(AboutUsForm).Assembly.GetName();
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(213, 67) };
            Controls.AddRange(new Control[] { new Label { Text = name.Name + "\r\n版本 " + name.Version, Location = new Point(12, 12), Size = new Size(276, 48) }, ok });
            AcceptButton = CancelButton = ok;
        }
    }
}
