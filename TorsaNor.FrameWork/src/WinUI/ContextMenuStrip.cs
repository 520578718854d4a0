/*
 * Replaces the standard context menu drawing with a renderer that draws item text in gray, inset 8
 * pixels and vertically centred, and fills each item's content area with the strip's back colour,
 * or light gray while the item is selected.
 */
using TorsaNor.FrameWork.Util;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    public class ContextMenuStrip : System.Windows.Forms.ContextMenuStrip
    {
        public ContextMenuStrip()
        {
            this.Renderer = new ToolStripRenderer();
        }
    }

    class ToolStripRenderer : System.Windows.Forms.ToolStripRenderer
    {
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            Rectangle rect = new Rectangle(8, 0, e.Item.Width - 8, e.Item.Height);
            TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, rect, Color.Gray, TextFormatFlags.VerticalCenter);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Starts with the strip colour and swaps to the highlight brush only for the selected
            // item; either brush is disposed after the fill.
            Brush brshBack = new SolidBrush(e.ToolStrip.BackColor);
            if (e.Item.Selected)
            {
                brshBack.Dispose();
                brshBack = new SolidBrush(Color.FromArgb(243, 243, 243));
            }
            e.Graphics.FillRectangle(brshBack, e.Item.ContentRectangle);
            brshBack.Dispose();
        }
    }
}
