using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Button whose text takes FocusForeColor while the pointer is over it.
    /// </summary>
    public class ChatButton : Button
    {
        private Color normalForeColor;

        /// <summary>
        /// 鼠标悬停时的前景色。
        /// </summary>
        public Color FocusForeColor { get; set; } = Color.White;

        protected override void OnMouseEnter(EventArgs e)
        {
            normalForeColor = ForeColor;
            ForeColor = FocusForeColor;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            ForeColor = normalForeColor;
            base.OnMouseLeave(e);
        }
    }
}
