/*
 * Draws a dictionary template as a fixed 360 pixel card made of a title, a divider, key/value
 * rows, an optional remark, a second divider, and a command caption with an arrow.
 * GetItemBorderSize adds up the card's height in the same steps that OnPaint uses, and OnPaint
 * advances a running offset_height as it draws each part. Text is measured through a shared static
 * Graphics created for the desktop, so sizes can be computed before any item is drawn. A left
 * click runs the template's command through a command agent looked up from SystemCommand.
 */
using TorsaNor.FrameWork.Properties;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using System;
using System.Drawing;
using System.Windows.Forms;
using TorsaNor.Foundation.Agent;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Draws a key/value card 360 pixels wide: title, key/value rows, optional remark and a command
    /// row.
    /// </summary>
    public class WeiXinMessageRenderer : TemplateMessageRenderer
    {
        private const int interval = 8;
        private const int width = 360;
        private readonly Font title_font = new Font("微软雅黑", 10.5f);
        /// <summary>
        /// Static and tied to the desktop window, so every instance can measure text without a
        /// control or a paint event.
        /// </summary>
        private static readonly Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);

        /// <summary>
        /// Any message body that is not a DictionaryMessageTemplate throws, so both layout and
        /// painting fail for the wrong message type.
        /// </summary>
        private DictionaryMessageTemplate ToValue(IMsg msg)
        {
            if (msg.Source.Body[0].Content is DictionaryMessageTemplate value) return value;
            throw new InvalidCastException();
        }
        /// <summary>
        /// Each height step here must match the matching step in OnPaint, otherwise drawing runs
        /// past the box or leaves a gap.
        /// </summary>
        public override Size GetItemBorderSize(IMsg msg)
        {
            var height = 0;
            var dicItemContent = ToValue(msg);

            //标题
            height += title_font.Height + 24;

            // This gap matches the interval OnPaint adds after the first divider.
            height += interval;

            //内容
            if (dicItemContent.Data != null && dicItemContent.Data.Count > 0)
            {
                foreach (var val in dicItemContent.Data)
                {
                    // Each row starts with a 2 pixel gap, as it does in OnPaint.
                    height += 2;

                    // Values are measured at 240 pixels, which is roughly 360 less the 100 pixel
                    // key column and the padding.
                    var textSize = graphics.MeasureString(val.Value, title_font, 240).ToSize();

                    // A row is never shorter than one line, even when the value is empty.
                    height += Math.Max(title_font.Height, textSize.Height);
                }
                // A closing gap is added only when there is at least one row, so an empty or null
                // Data adds no height.
                height += interval;
            }

            //备注
            if (!string.IsNullOrEmpty(dicItemContent.Remark))
            {
                // The remark block and its leading gap are counted only when the remark is not
                // empty.
                height += interval;
                // This width is 352 with a 360 card, the same width OnPaint passes when it
                // measures the remark.
                var remarkSize = graphics.MeasureString(dicItemContent.Remark, title_font, width - interval).ToSize();
                height += remarkSize.Height;
            }

            // This 16 pixel gap matches the space OnPaint leaves above the second divider.
            height += 16;

            height += interval;



            // The command row is one font line tall, followed by a bottom gap.
            height += title_font.Height;

            height += interval;

            return new Size(width, height);
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);
            var msg = ToValue(e.Msg);

            var offset_height = 0;
            // The padding is 10 pixels on the left and right. The key/value measure width works
            // out to 360 − 100 − 2 × 10 = 240, the same value GetItemBorderSize uses.
            var padding = 10;
            //标题
            var titleRectangle = new Rectangle(e.ClipRectangle.X + padding, e.ClipRectangle.Y, e.ClipRectangle.Width - padding, title_font.Height + 24);
            offset_height += titleRectangle.Height;
            // An empty title is drawn as the literal text "undefined".
            TextRenderer.DrawText(e.Graphics, string.IsNullOrEmpty(msg.Title) ? "undefined" : msg.Title, title_font, titleRectangle, Color.Black, Color.Transparent, TextFormatFlags.VerticalCenter);
            e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + padding, e.ClipRectangle.Y + offset_height,
                e.ClipRectangle.Right - padding, e.ClipRectangle.Y + offset_height);


            offset_height += interval;



            if (msg.Data != null && msg.Data.Count > 0)
            {
                foreach (var dicValue in msg.Data)
                {
                    offset_height += 2;
                    titleRectangle = new Rectangle(e.ClipRectangle.X + padding, e.ClipRectangle.Y + offset_height, 100, title_font.Height);
                    // Keys are drawn grey with a colon appended, in a box one line high and 100
                    // pixels wide.
                    TextRenderer.DrawText(e.Graphics, dicValue.Key + ":", title_font, titleRectangle, Color.DarkGray, Color.Transparent, TextFormatFlags.Default);

                    // Keys get a fixed 100 pixel column and the value wraps in the width that is
                    // left.
                    var textSize = e.Graphics.MeasureString(dicValue.Value, title_font, e.ClipRectangle.Width - titleRectangle.Width - padding * 2).ToSize();
                    titleRectangle = new Rectangle(titleRectangle.Right, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Width - titleRectangle.Width - padding * 2, textSize.Height);
                    e.Graphics.DrawString(dicValue.Value, title_font, Brushes.Black, titleRectangle);
                    // This mirrors the Math.Max in GetItemBorderSize, so an empty value still
                    // takes one line.
                    offset_height += Math.Max(title_font.Height, textSize.Height);
                }
                offset_height += interval;
            }

            if (!string.IsNullOrEmpty(msg.Remark))
            {
                offset_height += interval;
                var textSize = e.Graphics.MeasureString(msg.Remark, title_font, e.ClipRectangle.Right - e.ClipRectangle.X - interval).ToSize();
                titleRectangle = new Rectangle(e.ClipRectangle.X + padding, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Right - e.ClipRectangle.X - padding * 2, textSize.Height);
                e.Graphics.DrawString(msg.Remark, title_font, Brushes.DarkGray, titleRectangle);
                offset_height += textSize.Height;
            }

            // This gap is the 16 pixels that GetItemBorderSize reserves above the divider.
            offset_height += 16;

            e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + padding, e.ClipRectangle.Y + offset_height,
                e.ClipRectangle.Right - padding, e.ClipRectangle.Y + offset_height);

            offset_height += interval;

            titleRectangle = new Rectangle(e.ClipRectangle.X + padding, e.ClipRectangle.Y + offset_height,
                e.ClipRectangle.Width, title_font.Height);

            // Default caption used when the template has no CommandText.
            var text = "查看详情";
            var color = Color.Black;
            var useFont = title_font;



            if (!string.IsNullOrEmpty(msg.CommandText))
                text = msg.CommandText;
            // A missing command is shown by greying out the caption, and clicking then does
            // nothing.
            if (msg.Command == null)
                color = Color.Gainsboro;
            TextRenderer.DrawText(e.Graphics, text, useFont, titleRectangle, color, Color.Transparent, TextFormatFlags.VerticalCenter);

            var arrowimg = Resources.weixin_jiantou;
            // The arrow is right-aligned inside the padding and centred vertically on the command
            // row.
            titleRectangle = new Rectangle(e.ClipRectangle.Right - arrowimg.Width - padding,
                e.ClipRectangle.Y + offset_height + (titleRectangle.Height - arrowimg.Height) / 2,
                arrowimg.Width, arrowimg.Height);
            e.Graphics.DrawImage(arrowimg, titleRectangle);



            e.Graphics.DrawRectangle(Pens.Gainsboro, e.ClipRectangle);
        }

        public override void OnMouseEnter(object sender, EventArgs e)
        {
            base.OnMouseEnter(sender, e);
            Cursor = Cursors.Hand;
        }

        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);

            // Clicks whose sender is not an IMsg are ignored.
            if (e.Button == MouseButtons.Left && sender is IMsg msg)
            {
                var content = ToValue(msg);
                if (content != null && content.Command != null)
                {
                    // No command agent registered means the click does nothing.
                    var commandAgent = SystemCommand.GetService<ICommandAgent>();
                    if (commandAgent != null)
                    {
                        // The previous cursor is put back even if the command throws.
                        var cur = Cursor;
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            commandAgent.Execution(content.Command);
                        }
                        finally
                        {
                            Cursor = cur;
                        }
                    }

                }
            }
            else if (e.Button == MouseButtons.Right && sender is IMsg v)
            {

            }
        }
    }
}
