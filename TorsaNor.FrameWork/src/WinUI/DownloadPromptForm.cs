/*
 * Fixed-size modal notice that a download finished, showing the saved file path. The OK button is
 * both the accept and the cancel button, so Enter and Esc both close it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Tells that a file download has finished and where the file is.
    /// </summary>
    public class DownloadPromptForm : Form
    {
        /// <summary>
        /// Private, so the form is only shown through ShowForm.
        /// </summary>
        private DownloadPromptForm(string filePath)
        {
            Text = "下载完成";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 100);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(213, 67) };
            Controls.AddRange(new Control[] { new Label { Text = "文件已保存到：" + filePath, Location = new Point(12, 12), Size = new Size(276, 48) }, ok });
            AcceptButton = CancelButton = ok;
        }

        /// <summary>
        /// 显示下载完成提示。
        /// </summary>
        public static void ShowForm(string filePath)
        {
            // The using block disposes the form once the modal dialog returns.
            using (var form = new DownloadPromptForm(filePath))
                form.ShowDialog();
        }
    }
}
