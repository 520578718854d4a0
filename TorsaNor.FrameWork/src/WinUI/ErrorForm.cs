/*
 * Fixed-size modal message box with a single OK button that both Enter and Esc trigger.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Shows an error message; caption defaults to "提示".
    /// </summary>
    public class ErrorForm : Form
    {
        public ErrorForm(string message, string caption)
        {
            // Only a null caption gets the default; an empty caption gives an empty title bar.
            Text = caption ?? "提示";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 100);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(213, 67) };
            Controls.AddRange(new Control[] { new Label { Text = message, Location = new Point(12, 12), Size = new Size(276, 48) }, ok });
            AcceptButton = CancelButton = ok;
        }
    }
}
