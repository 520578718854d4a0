using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Button that is filled with the accent colour, its text in FocusForeColor, while the pointer
    /// is over it.
    /// </summary>
    public class ChatButton : Button
    {
        private Color normalForeColor, normalBackColor;

        /// <summary>
        /// 鼠标悬停时的前景色。
        /// </summary>
        public Color FocusForeColor { get; set; } = Color.White;

        protected override void OnMouseEnter(EventArgs e)
        {
            normalForeColor = ForeColor;
            normalBackColor = BackColor;
            ForeColor = FocusForeColor;
            BackColor = Color.FromArgb(31, 148, 214);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            ForeColor = normalForeColor;
            BackColor = normalBackColor;
            base.OnMouseLeave(e);
        }
    }
}
