/*
 * Draws an action card: a titled box with optional grey body text and a column or row of text
 * buttons, sized 360 pixels wide. GetItemBorderSize adds up the same title, gap, content and
 * button heights that OnPaint steps through, so a change to one must be made in the other. OnPaint
 * records where the card and each button were drawn in static dictionaries shared by every
 * instance. OnMouseMove stores the pointer and repaints so the hovered button turns blue, and
 * OnMouseDown runs the command of the button that was hit. Hit tests find no button on a card
 * until that card has been painted once.
 */
using TorsaNor.Foundation;
using TorsaNor.Foundation.Agent;
using TorsaNor.Foundation.Implementation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    public class CardMessageRenderer : MessageRenderer
    {
        /// <summary>
        /// Screen Graphics used only to measure text outside a paint and shared by all instances;
        /// both GetItemBorderSize and OnPaint measure with it, so their text heights agree.
        /// </summary>
        private static readonly Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);

        /// <summary>
        /// Last drawn rectangle of each button in control coordinates, keyed by the button object
        /// and overwritten on every paint; entries for every card drawn so far stay here.
        /// </summary>
        private static Dictionary<ActionCardButton, Rectangle> BTN_REC_DIC = new Dictionary<ActionCardButton, Rectangle>();

        private readonly Font title_font = new Font("微软雅黑", 10.5f);

        /// <summary>
        /// Last pointer position in control coordinates, written by OnMouseMove and read by OnPaint
        /// to pick the hover colour; it is (-1, -1) until the first move.
        /// </summary>
        private static Point point = new Point(-1, -1);

        /// <summary>
        /// Where each card was last drawn: ChatUI hands mouse events over relative to the card, and
        /// this turns them back into control coordinates.
        /// </summary>
        private static readonly Dictionary<IMsg, Point> CARD_LOC = new Dictionary<IMsg, Point>();

        private const int interval = 8;

        private const int width = 360;

        /// <summary>
        /// Reads the first body element of the message; a message whose first content is not an
        /// ActionCardTemplate throws InvalidCastException in sizing, painting and clicks alike.
        /// </summary>
        private ActionCardTemplate ToValue(IMsg msg)
        {
            if (msg.Source.Body[0].Content is ActionCardTemplate value)
                return value;
            throw new InvalidCastException();
        }

        /// <summary>
        /// For a title line h pixels high, one content line measured at h, and two vertical
        /// buttons: (h + 24) + 8 + 8 + h + 8 + 8 + 80 = 2h + 136. A horizontal card adds one
        /// 40-pixel row however many buttons it has, and a card without content skips the three
        /// content terms.
        /// </summary>
        public override Size GetItemBorderSize(IMsg msg)
        {
            int height = 0;
            var content = ToValue(msg);
            height += title_font.Height + interval * 3;
            height += interval;
            if (content.Content != null)
            {
                height += interval;
                // Wraps at width - 40 = 320, the width of the box OnPaint draws the content in, so
                // both compute the same text height.
                var measure = graphics.MeasureString(content.Content, title_font, width - 40).ToSize();
                // Body text shorter than one line still reserves a full line of height.
                height += Math.Max(title_font.Height, measure.Height);
                height += interval;
            }
            height += interval;
            // Each button row is 40 pixels high, as buttonHeight is in OnPaint; e.g. three vertical
            // buttons add 120.
            var buttonHeight = 40;
            if (content.Orientation == ActionCardOrientation.Vertical)
            {
                height += content.ButtonList.Count * buttonHeight;
            }
            else if (content.Orientation == ActionCardOrientation.Horizontal)
            {
                height += buttonHeight;
            }
            return new Size(width, height);
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);
            e.Graphics.DrawRectangle(Pens.Gainsboro, e.ClipRectangle);
            var content = ToValue(e.Msg);
            // Saved on every paint so that ToControl can turn later card-relative mouse positions
            // into the coordinates the button rectangles below are stored in.
            CARD_LOC[e.Msg] = e.ClipRectangle.Location;

            int offset_height = 0;
            int offset_width = 10;
            var buttonHeight = 40;

            // The title band is h + 24 pixels high, the same first term GetItemBorderSize adds; an
            // empty or null title is drawn as the literal fallback text.
            Rectangle rect = new Rectangle(e.ClipRectangle.X + offset_width, e.ClipRectangle.Y, e.ClipRectangle.Width - offset_width, title_font.Height + interval * 3);
            offset_height += rect.Height;
            TextRenderer.DrawText(e.Graphics, string.IsNullOrEmpty(content.Title) ? "undefined" : content.Title, title_font,
                rect, Color.Black, Color.Transparent,
                TextFormatFlags.VerticalCenter);
            e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + offset_width, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Right - offset_width, e.ClipRectangle.Y + offset_height);

            // These 8-pixel steps match the interval additions after the title in
            // GetItemBorderSize; the second one only comes with content.
            offset_height += interval;

            if (content.Content != null)
            {
                offset_height += interval;
                var measure = graphics.MeasureString(content.Content, title_font, e.ClipRectangle.Width - offset_width * 4).ToSize();

                // Content is indented 20 on each side and measured at that width, so every line
                // it wraps to fits the box.
                rect = new Rectangle(e.ClipRectangle.X + offset_width * 2, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Width - offset_width * 4, measure.Height);
                using (SolidBrush wordBrush = new SolidBrush(Color.FromArgb(120, 120, 120)))
                {
                    e.Graphics.DrawString(content.Content, title_font, wordBrush, rect);
                }

                offset_height += interval + measure.Height;
            }
            offset_height += interval;
            e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + offset_width, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Right - offset_width, e.ClipRectangle.Y + offset_height);

            if (content.Orientation == ActionCardOrientation.Vertical)
            {
                // Each button takes a full-width 40-pixel row, stacked top to bottom, with a
                // separator between rows but none after the last row.
                foreach (var item in content.ButtonList)
                {
                    rect = new Rectangle(e.ClipRectangle.X + offset_width, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Width - offset_width - offset_width, buttonHeight);
                    // Blue marks the button that contains the last pointer position stored by
                    // OnMouseMove; the other buttons are black.
                    var pointColor = rect.Contains(point) ? Color.Blue : Color.Black;
                    TextRenderer.DrawText(e.Graphics, item.Title, title_font, rect, pointColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    offset_height += buttonHeight;
                    if (item != content.ButtonList.Last())
                    {
                        e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + offset_width, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Right - offset_width, e.ClipRectangle.Y + offset_height);
                    }
                    // rect still holds this row here, because offset_height was advanced past it
                    // but rect was not rebuilt.
                    BTN_REC_DIC[item] = rect;
                }
            }
            else if (content.Orientation == ActionCardOrientation.Horizontal)
            {
                // At most two buttons are drawn. One button spans the full inner width, and two
                // buttons split it in half with a vertical divider. Further buttons get no
                // rectangle, and an empty list leaves the reserved row blank.
                if (content.ButtonList.Count == 1)
                {
                    var item = content.ButtonList[0];
                    rect = new Rectangle(e.ClipRectangle.X + offset_width, e.ClipRectangle.Y + offset_height, e.ClipRectangle.Width - offset_width * 2, buttonHeight);
                    var pointColor = rect.Contains(point) ? Color.Blue : Color.Black;
                    TextRenderer.DrawText(e.Graphics, item.Title, title_font, rect, pointColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    BTN_REC_DIC[item] = rect;
                }
                else if (content.ButtonList.Count > 1)
                {
                    // Half of the inner width; a 360-wide clip gives (360 - 20) / 2 = 170, so the
                    // second button starts at X + 180.
                    var buttonWidth = (e.ClipRectangle.Width - offset_width * 2) / 2;
                    var item = content.ButtonList[0];
                    rect = new Rectangle(e.ClipRectangle.X + offset_width, e.ClipRectangle.Y + offset_height, buttonWidth, buttonHeight);
                    var pointColor = rect.Contains(point) ? Color.Blue : Color.Black;
                    TextRenderer.DrawText(e.Graphics, item.Title, title_font, rect, pointColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                    e.Graphics.DrawLine(Pens.Gainsboro, e.ClipRectangle.X + offset_width + buttonWidth, e.ClipRectangle.Y + offset_height, e.ClipRectangle.X + offset_width + buttonWidth, e.ClipRectangle.Y + offset_height + buttonHeight);

                    item = content.ButtonList[1];
                    var secondRect = new Rectangle(e.ClipRectangle.X + offset_width + buttonWidth, e.ClipRectangle.Y + offset_height, buttonWidth, buttonHeight);
                    var pointColor1 = secondRect.Contains(point) ? Color.Blue : Color.Black;
                    TextRenderer.DrawText(e.Graphics, item.Title, title_font, secondRect, pointColor1,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    BTN_REC_DIC[content.ButtonList[0]] = rect;
                    BTN_REC_DIC[content.ButtonList[1]] = secondRect;
                }
            }
        }

        /// <summary>
        /// sender is the card's message and e.Location is relative to the card, so the point is
        /// converted with ToControl before it is tested against the stored rectangles.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only this card's buttons: rectangles of cards drawn elsewhere earlier are kept too.
                var location = ToControl(sender, e.Location);
                var btn = ToValue((IMsg)sender).ButtonList.FirstOrDefault(x => BTN_REC_DIC.TryGetValue(x, out var rect) && rect.Contains(location));
                if(btn != null && btn.Command != null)
                {
                    // Nothing runs when the button has no command or when no ICommandAgent service
                    // is registered.
                    SystemCommand.GetService<ICommandAgent>()?.Execution(btn.Command);
                }
            }
        }
        /// <summary>
        /// Stores the pointer in control coordinates and invalidates the whole ChatUI, so the next
        /// paint recolours whichever button now contains the pointer.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            point = ToControl(sender, e.Location);
            base.OnMouseMove(sender, e);
            var rect = BTN_REC_DIC.Values.FirstOrDefault(x => x.Contains(point));
            this.ChatUI.Invalidate();
        }

        /// <summary>
        /// Adds the card's last painted location to a card-relative point; (15, 20) on a card drawn
        /// at (100, 300) becomes (115, 320). A card with no entry leaves card at the default (0,
        /// 0), so the point comes back unchanged.
        /// </summary>
        private static Point ToControl(object sender, Point location)
        {
            CARD_LOC.TryGetValue((IMsg)sender, out var card);
            return new Point(location.X + card.X, location.Y + card.Y);
        }
    }
}
