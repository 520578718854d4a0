/*
 * Renders a card with a picture, a text block, a separator line and a command row, and runs the
 * card's command on a left click. Pictures are fetched by Uri into static caches shared by all
 * instances: decoded images by address, failed addresses and addresses still downloading. This way
 * each address is requested at most once, and a failure is not retried. While a download runs, the
 * card shows the animated loading image; the completion handler stores the result and repaints the
 * chat. GetItemBorderSize and OnPaint must lay out the same rows with the same font, width and
 * spacing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TorsaNor.FrameWork.Properties;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;


namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 图文
    /// </summary>
    public class ImageNotificationRenderer : TemplateMessageRenderer
    { 
        /// <summary>
        /// Spacing in pixels between rows and from the card's edges.
        /// </summary>
        private const int interval = 8;
        /// <summary>
        /// Screen device context used only to measure text when no paint Graphics is available.
        /// </summary>
        private static readonly Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
        private static readonly Dictionary<string, Image> images = new Dictionary<string, Image>();
        private static readonly List<string> failedUris = new List<string>();
        private static readonly List<string> downloadingUris = new List<string>();
        private static readonly Font font = new Font("微软雅黑", 10.5f);
        /// <summary>
        /// Fixed picture band, 300 wide and 120 high; its width also caps the card width.
        /// </summary>
        private static readonly Size ImageSize = new Size(300,120);
        private readonly Bitmap loading;
        private readonly Bitmap failure;
        public ImageNotificationRenderer()
        {
            loading = Resources.loading;
            failure = Resources.image_load_failure;
            ImageAnimator.Animate(loading, null);
        }

     

        /// <summary>
        /// Throws InvalidCastException instead of returning null when the body is not an
        /// ImageNotificationTemplate.
        /// </summary>
        public ImageNotificationTemplate ToValue(IMsg msg)
        {
            if (msg.Source.Body[0].Content is ImageNotificationTemplate value) return value;
            throw new InvalidCastException();
        }
        public override Size GetItemBorderSize(IMsg msg)
        {
            var content = ToValue(msg);
            // Height adds up the rows OnPaint draws: picture band, gap, text, gap, separator, gap,
            // command row and bottom gap. Example: text 40 pixels high gives 120+8+40+8+8+F+8 =
            // 192+F, where F is the font's line height.
            var height = ImageSize.Height;
            var maxWidth = ChatUI.GetBorderMaxWidth();
            maxWidth = Math.Min(ImageSize.Width, maxWidth);
            
            height += interval;


            var stringFormat = new StringFormat();
            stringFormat.FormatFlags = StringFormatFlags.NoClip;
            // The text is measured as OnPaint draws it: in the 10.5 point font, one interval
            // narrower than the item.
            var textSize = graphics.MeasureString(content.Text, font, maxWidth - interval, stringFormat).ToSize();
            stringFormat.Dispose();
            height += textSize.Height;

            height += interval;
            height += interval;


            height += font.Height;

            height += interval;

            // The width is the cap itself, not the text width, so all cards share one width for a
            // given chat width.
            return new Size(maxWidth, height);
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);
            // White background first; the border is drawn last on top of it.
            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);
            var offset_height = 0;


            var msg = ToValue(e.Msg);




            if (!string.IsNullOrEmpty(msg.Uri))
            {
                var drawComplete = false;
                Image image=null;
                // Lookup order: decoded image, known failure, download in progress, unusable
                // address, new download.
                if (images.ContainsKey(msg.Uri))
                {
                    image = images[msg.Uri];  
                    // Only a cached real picture is drawn stretched; every placeholder goes
                    // through the centered path.
                    drawComplete = true;
                }
                else if (failedUris.Contains(msg.Uri))
                {
                    image = failure;
                }
                else if (downloadingUris.Contains(msg.Uri))
                {
                    image = loading;
                }
                else if (!Uri.TryCreate(msg.Uri, UriKind.Absolute, out var uri))
                {
                    // An address that is malformed or relative cannot be requested, so it fails at
                    // once.
                    failedUris.Add(msg.Uri);
                    image = failure;
                }
                else if (!images.ContainsKey(msg.Uri))
                {
                    // Marked before the request so that later paints show the loading image
                    // instead of starting another download.
                    downloadingUris.Add(msg.Uri);
                    var wc = new WebClient { Proxy = null };
                    wc.DownloadDataAsync(uri);
                    image = loading;
                    // The handler fills the shared caches and repaints the chat, which then draws
                    // the result.
                    wc.DownloadDataCompleted +=
                        (sender, args) =>
                        {
                            downloadingUris.Remove(msg.Uri);
                            wc.Dispose();
                            // A network error and undecodable data both put the address in
                            // failedUris, so it shows the failure image from then on.
                            if (args.Error != null)
                            {
                                failedUris.Add(msg.Uri); 
                                image = failure;
                            }
                            else
                            {
                                try
                                {
                                    // The MemoryStream is left open, which Image.FromStream
                                    // requires for as long as the image is used.
                                    var resultStream = new MemoryStream(args.Result);
                                    images[msg.Uri] = Image.FromStream(resultStream);
                                    image = images[msg.Uri];
                                }
                                catch (Exception)
                                {
                                    failedUris.Add(msg.Uri);
                                    image = failure;
                                } 
                            }
                            ChatUI.Invalidate();
                        };
                }


                if (drawComplete)
                {
                    // A real picture is stretched to exactly 300x120 at the card's top left,
                    // whatever its aspect ratio.
                    e.Graphics.DrawImage(image, new Rectangle(e.ClipRectangle.Location, ImageSize),
                        new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                }
                else
                {
                    // Frames are advanced only for placeholders; a cached picture is drawn as a
                    // still frame.
                    if (ImageAnimator.CanAnimate(image))
                    {
                        e.Continuous = true;
                        //更新当前帧图片，只要更新了当前帧图片，目标DC绘图就会变化  
                        ImageAnimator.UpdateFrames(image);
                    } 

					// Example: a 64x64 loading image in a 300-wide clip gives 64/300, which is
					// raised to 1, so it is drawn at full size.
					var zoomImage = Convert.ToDecimal(Math.Max(Math.Min(ImageSize.Width, image.Width), Math.Min(ImageSize.Height, image.Height))) / Convert.ToDecimal(Math.Max(e.ClipRectangle.Width, e.ClipRectangle.Height));
					if (zoomImage < 1) zoomImage = 1;
					var scaledSize = new Size(Convert.ToInt32(image.Width / zoomImage), Convert.ToInt32(image.Height / zoomImage));
					var x = e.ClipRectangle.X + (e.ClipRectangle.Width - scaledSize.Width) / 2;
					// Vertical centering uses the picture band height, not the clip height, so the
					// placeholder stays above the text.
					var y = e.ClipRectangle.Y + (ImageSize.Height - scaledSize.Height) / 2;
					e.Graphics.DrawImage(image, new Rectangle(x, y, scaledSize.Width, scaledSize.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                }
            }

            offset_height += ImageSize.Height;
            offset_height += interval;

            var stringFormat = new StringFormat();
            stringFormat.FormatFlags = StringFormatFlags.NoClip;
            // Measured again with the paint Graphics at the clip width minus one interval, which
            // matches the size computation when the clip is exactly the returned width.
            var textSize = e.Graphics.MeasureString(msg.Text, font, e.ClipRectangle.Width - interval, stringFormat).ToSize();
            var textRectangle = new Rectangle(e.ClipRectangle.Left + interval, e.ClipRectangle.Top + offset_height, e.ClipRectangle.Width - interval, textSize.Height);
            using (Brush brush = new SolidBrush(Color.Black))
            {
                e.Graphics.DrawString(msg.Text, font, brush, textRectangle, stringFormat);
            }
            stringFormat.Dispose();

            offset_height += textRectangle.Height;

            offset_height += interval;
            // The separator is inset by one interval on each side.
            e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + interval, e.ClipRectangle.Y + offset_height,
                e.ClipRectangle.Right - interval, e.ClipRectangle.Y + offset_height);

            offset_height += interval;

            textRectangle = new Rectangle(e.ClipRectangle.X + interval, e.ClipRectangle.Y + offset_height,
                e.ClipRectangle.Width - interval * 2, font.Height);

            // Fixed default label, replaced by CommandText when that is non-empty.
            var text = "查看详情";
            var color = Color.Black;
            var useFont = font; 
            if (!string.IsNullOrEmpty(msg.CommandText))
                text = msg.CommandText;
            // Without a command the label is greyed out, which matches OnMouseDown doing nothing
            // in that case.
            if (msg.Command == null)
                color = Color.Gainsboro;
            TextRenderer.DrawText(e.Graphics, text, useFont, textRectangle, color, Color.Transparent, TextFormatFlags.VerticalCenter);

            using (var arrowimg = Resources.weixin_jiantou)
            {
                // The arrow image is right-aligned one interval from the edge and centered
                // vertically in the command row.
                textRectangle = new Rectangle(e.ClipRectangle.Right - arrowimg.Width - interval,
                    e.ClipRectangle.Y + offset_height + (textRectangle.Height - arrowimg.Height) / 2,
                    arrowimg.Width, arrowimg.Height);
                e.Graphics.DrawImage(arrowimg, textRectangle);
            }



            // Drawn last so that no earlier fill covers the border.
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
            var msg = sender as IMsg;

            if (e.Button == MouseButtons.Left)
            {
                var content = ToValue(msg);
                // Acts only when the card has a command; the wait cursor stays up for the duration
                // of the handler call.
                if (content != null && content.Command != null)
                {
                    Cursor = Cursors.WaitCursor;
                    Configuration.OnWeiXinItemClick(content.Command);
                    Cursor = Cursors.Default;
                } 
            }
            else if (e.Button == MouseButtons.Right)
            { 
 
            } 
        }

    }
}
