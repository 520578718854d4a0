/*
 * Fallback renderer for unsupported messages: a fixed 220x36 box with a grey border and a
 * centered, grey, fixed label.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    public class UnloadedMessageRenderer : MessageRenderer
    {
        /// <summary>
        /// Font created per renderer instance and used only for the label.
        /// </summary>
        private readonly Font font = new Font("微软雅黑", 9);
        public override Size GetItemBorderSize(IMsg msg)
        {
            return new Size(220, 36);
        }

        public override void OnMouseEnter(object sender, System.EventArgs e)
        {
            base.OnMouseEnter(sender, e);
            // The hand cursor is set on entry, although this renderer handles no clicks.
            this.Cursor = Cursors.Hand;

        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.DrawRectangle(Pens.Gainsboro, e.ClipRectangle);
            TextRenderer.DrawText(e.Graphics, "不支持的消息", font, e.ClipRectangle, Color.DarkGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
