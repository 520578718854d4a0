/*
 * Sizes and draws plain text messages in the chat font. Text that IsURL accepts is shown as an
 * underlined blue link that opens on a left click. GetItemBorderSize and OnPaint both use NoClip
 * formatting and the chat font, so the drawn text fills the measured box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    public class TextMessageRenderer : MessageRenderer
    {
        /// <summary>
        /// Screen device context used to measure text outside a paint call.
        /// </summary>
        private static readonly Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);

        public override Size GetItemBorderSize(IMsg msg)
        {
            if (msg is TextMsg value)
            {
                var body = msg.Source.Body[0].Content as ITextMessageBody;
                var maxWidth = this.ChatUI.GetBorderMaxWidth();
                // Text wraps at 500 pixels or at the chat's limit, whichever is smaller.
                maxWidth = Math.Min(500, maxWidth);

                var stringFormat = new StringFormat();
                stringFormat.FormatFlags = StringFormatFlags.NoClip;

                var textSize = graphics.MeasureString(body.Text, this.ChatUI.Font, maxWidth, stringFormat).ToSize();
                stringFormat.Dispose();

                // The box is made one pixel wider than the measured text.
                textSize = new Size(textSize.Width + 1, textSize.Height);

                return textSize;
            }
            // Only TextMsg items are sized here.
            throw new InvalidCastException();
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);
            var msg = e.Msg as TextMsg;
            var useFont = this.ChatUI.Font;
            var useColor = Color.Black;
            if (msg.IsURL)
            {
                useColor = Color.FromArgb(31,148,214);
                // The underlined font is created on every paint and disposed after drawing.
                useFont = new Font(useFont.Name, useFont.Size, FontStyle.Underline);
            }

            using (Brush brush = new SolidBrush(useColor))
            using (var stringFormat = new StringFormat())
            {
                stringFormat.FormatFlags = StringFormatFlags.NoClip;

                var body = msg.Source.Body[0].Content as ITextMessageBody;
                // Drawn into the clip rectangle, whose size comes from GetItemBorderSize.
                e.Graphics.DrawString(body.Text, useFont, brush, e.ClipRectangle, stringFormat);
            }
            if (msg.IsURL)
                useFont.Dispose();
               
        }


        public override void OnMouseEnter(object sender, EventArgs e)
        {
            base.OnMouseEnter(sender, e);
            var msg = sender as TextMsg;
            // The hand cursor is set only for link text.
            if (msg.IsURL)
            {
                Cursor = Cursors.Hand;
            }
        }

        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
           var msg = sender as TextMsg;

            if (e.Button == MouseButtons.Left)
            {
                if (msg.IsURL)
                {
                    var body = msg.Source.Body[0].Content as ITextMessageBody;
                    if (Uri.TryCreate(body.Text, UriKind.Absolute, out var uri) &&
                        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                        Process.Start(uri.AbsoluteUri);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {

            }
        }
    }
}
