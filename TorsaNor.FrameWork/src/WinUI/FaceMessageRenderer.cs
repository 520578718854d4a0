/*
 * Draws a face message as its emoji image in a fixed 28 by 28 box, looked up by the body's
 * ElemIndex in the configured EmojiManager. It falls back to the error resource image when that
 * emoji has no image, and draws nothing for other message types.
 */
using System.Drawing;
using TorsaNor.Foundation;

using Size = System.Drawing.Size;

namespace TorsaNor.FrameWork.WinUI
{
    public class FaceMessageRenderer : MessageRenderer
    {
        public override Size GetItemBorderSize(IMsg msg)
        {
            return new Size(28, 28);
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);
            FaceMsg faceMsg = e.Msg as FaceMsg;
            if (faceMsg != null)
            {
                IFaceMessageBody body = faceMsg.Source.Body[0].Content as IFaceMessageBody;
                var emoji = Configuration.EmojiManager.GetEmoji(body.ElemIndex);

                Rectangle rect = new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y, 28, 28);
                if (emoji.Image != null) e.Graphics.DrawImage(emoji.Image, rect);
                else e.Graphics.DrawImage(FrameWork.Properties.Resources.error, rect);
            }
        }
    }
}
