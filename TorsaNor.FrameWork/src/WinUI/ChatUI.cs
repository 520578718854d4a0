/*
 * An owner-drawn, scrollable chat view that keeps its messages in MsgCollection, oldest first, and
 * paints them as bubbles: the sender's own messages on the right, others on the left. A time
 * header is inserted whenever a message comes 3 or more minutes after the previous one.
 * CalculateHeight and OnPaint walk the list with the same layout arithmetic, and GetItemBorderSize
 * wraps the content size that Renderer measures. Each paint rebuilds hit rectangles for bubble
 * text, portraits and failure icons. The mouse handlers use these rectangles to forward events to
 * Renderer, show tooltips and raise retry or load-more events. One timer animates the shared
 * loading bitmap, and another fades out a new-message notice shown when a message arrives while
 * the view is scrolled up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 聊天界面
    /// </summary>
    public class ChatUI : Marmat.Forms.Skin.ScrollControl
    {
        /// <summary>
        /// The message whose text rectangle holds the mouse, kept so that every
        /// Renderer.OnMouseEnter is later paired with an OnMouseLeave.
        /// </summary>
        private IMsg mouse_msg;
        /// <summary>
        /// The message whose failure icon is under the mouse; the tooltip is shown only when this
        /// changes, not on every move.
        /// </summary>
        private IMsg mouse_failure_msg;
        /// <summary>
        /// The message whose portrait is under the mouse; it only drives the hand cursor.
        /// </summary>
        private IMsg _portrait_msg;

        /// <summary>
        /// Shared animated bitmap, drawn as the full-view spinner while loading and beside own
        /// messages that are still sending.
        /// </summary>
        private readonly Bitmap loading_icon;
        /// <summary>
        /// Recomputed on every non-loading paint: it becomes true when a visible own message is
        /// Sending or the renderer reports Continuous, and decides whether loading_timer keeps
        /// running.
        /// </summary>
        private bool loading_timer_enabled;

        /// <summary>
        /// When the new-message notice was last shown; the fade starts receive_show_time
        /// milliseconds later.
        /// </summary>
        private DateTime receive_time;
        private string receive_string;

        /// <summary>
        /// Whether the mouse is over the load-more link; it is only flipped on entry and exit, so
        /// the view is not invalidated on every move inside the link.
        /// </summary>
        private bool is_more_news = false;
        /// <summary>
        /// Text area of each bubble drawn in the last paint, in client coordinates with the scroll
        /// offset already removed. Messages scrolled out of view have no entry.
        /// </summary>
        private readonly Dictionary<IMsg, Rectangle> _msgCollectionRectangle = new Dictionary<IMsg, Rectangle>();
        /// <summary>
        /// Failure icon rectangle for each own message drawn with Failure status in the last paint.
        /// </summary>
        private readonly Dictionary<IMsg, Rectangle> _failureRectangle = new Dictionary<IMsg, Rectangle>();
        /// <summary>
        /// Portrait square for each message drawn in the last paint.
        /// </summary>
        private readonly Dictionary<IMsg, Rectangle> _portraitRectangle = new Dictionary<IMsg, Rectangle>();
        private readonly Font time_font = new Font("微软雅黑", 9f);
        private readonly Font more_news_font = new Font("微软雅黑", 9f, FontStyle.Bold);
        private readonly Font more_news_mouse_font = new Font("微软雅黑", 9f, FontStyle.Underline | FontStyle.Bold);
        /// <summary>
        /// Stays empty when ShowMoreNews is off, so Contains never matches and the link cannot be
        /// hovered or clicked.
        /// </summary>
        private Rectangle more_news_rect = new Rectangle();

        /// <summary>
        /// While true, OnPaint draws only the centered spinner and no messages.
        /// </summary>
        private bool loading = false;
        private readonly int receive_show_time = 3000;
        /// <summary>
        /// Last mouse position, read by OnPaint to decide whether the load-more text is underlined.
        /// </summary>
        private Point mouse_location;

        /// <summary>
        /// 获取或设置会话类型
        /// </summary>
        [DefaultValue(ConversationType.C2C)]
        public ConversationType ConversationType { get; set; } = ConversationType.C2C;
        /// <summary>
        /// 获取或设置是否显示查看更多消息按钮
        /// </summary>
        [DefaultValue(false)]
        public bool ShowMoreNews { get; set; } = false;
        /// <summary>
        /// 初始化 ChatUI类 的新实例。
        /// </summary>
        public ChatUI()
        {
            InitializeComponent();
            // User painting with double buffering; ResizeRedraw repaints the whole view whenever
            // its size changes.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Opaque, false);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            // Created before anything can paint, because OnPaint and CalculateHeight enumerate the
            // list.
            MsgCollection = new List<IMsg>();
            AutoScrollMinSize = new Size(0, 0);
            loading_icon = Properties.Resources.loading;
            // Registers the bitmap with ImageAnimator; loading_timer_Tick then calls UpdateFrames
            // to step its frames before each repaint.
            ImageAnimator.Animate(loading_icon, null);
            // Must be set before the first paint, since measuring and drawing each message both go
            // through Renderer.
            Renderer = new ChatUIMessageRenderer(this);
        }
        /// <summary>
        /// 获取或设置消息渲染器
        /// </summary>
        public ChatUIMessageRenderer Renderer { get; set; }
        /// <summary>
        /// 获取集合类型的消息
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IMsg> MsgCollection { get; set; }
        /// <summary>
        /// 加载更多消息事件，当点击查看更多消息时触发。
        /// </summary>
        public event EventHandler LoadMoreNews;
        /// <summary>
        /// 加载用户信息事件，当加载消息时检测用户id如果为空则触发。
        /// </summary>
        public event EventHandler<LoadUserInfoEventArgs> LoadUserInfoing;
        /// <summary>
        /// 重试消息事件，当消息发送失败时点击红点触发。
        /// </summary>
        public event EventHandler<ChatUIItemEventArgs> RetrySendMsging;
        /// <summary>
        /// 加载效果
        /// </summary>
        public void BeginLoad()
        {
            // OnPaint sees the flag, clears the scroll range and starts loading_timer, so the
            // spinner animates until EndLoad.
            loading = true;
            Invalidate();
        }
        /// <summary>
        /// 加载完成
        /// </summary>
        public void EndLoad()
        {
            // The next paint lays out the messages again and sets the scroll range and timer from
            // them.
            loading = false;
            Invalidate();
        }
        private UserProfile GetUserInfo(string userId)
        {
            // Builds the request for one sender and returns whatever a LoadUserInfoing handler put
            // into User. MsgBorderBuilder reads Face and NickName from the result directly, so a
            // handler is expected to fill User for every sender id.
            LoadUserInfoEventArgs e = new LoadUserInfoEventArgs
            {
                userId = userId
            };
            LoadUserInfoing?.Invoke(this, e);
            return e.User;
        }
        /// <summary>
        /// 滚动到顶部
        /// </summary>
        public void ScrollToTop()
        {
            VerticalScroll.Value = 0;
            // Runs the size-change handling again so the control reacts to the new scroll position
            // as it does to a resize.
            OnSizeChanged(EventArgs.Empty);
        }
        /// <summary>
        /// 滚动到底部
        /// </summary>
        public void ScrollToEnd()
        {
            // Measures the content without painting, so the scroll range is correct before the
            // next paint, for example right after SendMsg adds a message.
            int virtualHeight = CalculateHeight();
            // Example: content 1500 high in a 400-high view gives a scroll range of 1500 and a
            // value of 1100; content that fits leaves the view at the top.
            if (virtualHeight > Height)
            {
                AutoScrollMinSize = new Size(0, virtualHeight);
                // The last full page: the bottom check in ReceiveMsg compares Value + Height - 1
                // against Maximum (virtualHeight - 1). Mono does not clamp a larger Value.
                VerticalScroll.Value = virtualHeight - Height;
            }
            else VerticalScroll.Value = 0;
            OnSizeChanged(EventArgs.Empty);
        }
        /// <summary>
        /// 清空聊天界面消息
        /// </summary>
        public void Clear()
        {
            MsgCollection.Clear();
            Invalidate();
        }

        /// <summary>
        /// Must add exactly what OnPaint adds for each part: 8 + font height + 8 for the load-more
        /// row, 10 + FontHeight for a time header, 10 above each bubble, the bubble height, and
        /// Padding.Bottom. If the two disagree, the scroll range and ScrollToEnd stop matching what
        /// is drawn.
        /// </summary>
        internal int CalculateHeight()
        {
            int currentY = 0;
            // Starting from the minimum DateTime gives the first message a time header.
            DateTime prevTime = default(DateTime);
            //对检测到的更多消息绘制高度
            if (ShowMoreNews)
                currentY += 8 + more_news_font.Height + 8;   //再加上边距
            foreach (IMsg msg in MsgCollection)
            {
                // The gap is measured from the previous message, not from the last header:
                // messages at 10:00, 10:02 and 10:04 share one header, because each gap is only 2
                // minutes. A message older than the one before it gives a negative gap and gets no
                // header.
                if ((msg.Source.ServerTime - prevTime).TotalMinutes >= 3)
                {
                    //意味着这两句话应该话在两个不同的时间块中，所以要画出这个时间块
                    currentY += 10;
                    currentY += FontHeight;
                }

                currentY += 10; //在气泡上边画10个边距;

                Size itemBorderSize = GetItemBorderSize(msg);
                currentY += itemBorderSize.Height;

                prevTime = msg.Source.ServerTime;
            }
            currentY += Padding.Bottom;
            return currentY;
        }
        /// <summary>
        /// 绘制控件
        /// </summary>
        /// <param name="e">与消息交互的参数</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Hit rectangles describe only what this pass draws. Mouse handlers running between
            // paints use the rectangles from the last pass.
            _msgCollectionRectangle.Clear();
            _failureRectangle.Clear();
            _portraitRectangle.Clear();

            if (loading)
            {
                // Removing the scroll range hides the scrollbar while the spinner is shown.
                AutoScrollMinSize = new Size(0, 0);
                e.Graphics.DrawImage(loading_icon, (Width - loading_icon.Width) / 2, (Height - loading_icon.Height) / 2);
                loading_timer.Enabled = true;
            }
            else
            {
                // Keeps the new-message notice pinned to the bottom edge of the view.
                label1.Top = Height - label1.Height;
                using (Brush brush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(0, 0, Width, Height));
                }

                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                int currentY = 0;
                const int PADDING = 12;
                DateTime prevTime = default(DateTime);
                // Layout runs in content coordinates in currentY and is converted to client
                // coordinates by subtracting this value when drawing.
                int verticalScrollValue = VerticalScroll.Value;
                loading_timer_enabled = false;
                //对检测到的更多消息绘制高度
                if (ShowMoreNews)
                {
                    currentY += 8;   //预留边界
                    // Leaves 10 pixels for the scrollbar when it is shown.
                    int more_news_width = Width - (VScroll ? 10 : 0);
                    string more_news_text = "查看更多消息";
                    Bitmap resource = Properties.Resources.more_news_icon;
                    Size textsize = e.Graphics.MeasureString(more_news_text, more_news_font, Width).ToSize();
                    // Centers icon, a 4-pixel gap and the text, then narrows the hit rectangle to
                    // icon plus text. Example: width 400 with no scrollbar, icon 16 and text 80
                    // gives left = (400 - 100) / 2 = 150 and a rectangle 96 wide.
                    int more_news_left = (more_news_width - (textsize.Width + resource.Width + 4)) / 2;
                    more_news_width = textsize.Width + resource.Width;
                    more_news_rect = new Rectangle(more_news_left, currentY - verticalScrollValue, more_news_width, more_news_font.Height);
                    e.Graphics.DrawImage(resource,
                        new Point(more_news_rect.Left, more_news_rect.Top + (more_news_rect.Height - resource.Height) / 2));
                    using (Brush brush = new SolidBrush(Color.FromArgb(31, 148, 214)))
                    {
                        e.Graphics.DrawString(more_news_text,
                            more_news_rect.Contains(mouse_location) ? more_news_mouse_font : more_news_font,
                            brush,
                            more_news_rect.Left + resource.Width,
                            more_news_rect.Top);
                    }
                    // The icon bitmap obtained for this paint is released once drawn.
                    resource.Dispose();
                    currentY += more_news_font.Height + 8;   //再加上边距
                }
                else more_news_rect = new Rectangle();

                // Iterates a snapshot, so event handlers raised while painting, such as
                // LoadUserInfoing, can change MsgCollection without breaking the loop.
                foreach (IMsg msg in MsgCollection.ToArray())
                {
                    if ((msg.Source.ServerTime - prevTime).TotalMinutes >= 3)
                    {
                        //意味着这两句话应该话在两个不同的时间块中，所以要画出这个时间块
                        currentY += 10;
                        int bottom = currentY + time_font.Height;
                        // Draws only items that overlap the viewport. Example: with scroll 500 and
                        // height 400, a header spanning 480 to 497 is drawn, while one at 950 is
                        // skipped but still advances currentY.
                        if (bottom > verticalScrollValue && currentY < verticalScrollValue + Height)
                        {
                            String time = MtimeToString(msg.Source.ServerTime);
                            TextRenderer.DrawText(e.Graphics, time, time_font,
                                new Rectangle(0, currentY - verticalScrollValue, Width, time_font.Height),
                                Color.DarkGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }

                        // Advances by FontHeight rather than time_font.Height, matching the step
                        // CalculateHeight uses.
                        currentY += FontHeight;
                    }

                    currentY += 10; //在气泡上边画10个边距;

                    Size itemBorderSize = GetItemBorderSize(msg);

                    int bottomMsg = currentY + itemBorderSize.Height;
                    // Same viewport test for the bubble; only bubbles that pass get hit rectangles
                    // and a renderer call.
                    if (bottomMsg > verticalScrollValue && currentY < verticalScrollValue + Height)
                    {
                        Rectangle msgBorder;
                        if (msg.Source.IsFromSelf)
                        {
                            // Right-aligned with a 12-pixel margin plus 10 for a visible
                            // scrollbar. Example: width 400, bubble 200 and a scrollbar give x =
                            // 400 - 12 - 200 - 10 = 178.
                            msgBorder = new Rectangle(Width - PADDING - itemBorderSize.Width - (VScroll ? 10 : 0),
                                currentY - verticalScrollValue, itemBorderSize.Width, itemBorderSize.Height);
                            // A visible own message still sending keeps the timer running so its
                            // spinner animates.
                            if (msg.Status == MessageStatus.Sending)
                                loading_timer_enabled = true;
                        }
                        else
                        {
                            msgBorder = new Rectangle(PADDING, currentY - verticalScrollValue, itemBorderSize.Width, itemBorderSize.Height);

                        }
                        MsgPaintEventArgs me = new MsgPaintEventArgs(msg, e.Graphics, msgBorder);
                        MsgBorderBuilder(me);
                    }

                    currentY += itemBorderSize.Height;

                    prevTime = msg.Source.ServerTime;
                }
                currentY += Padding.Bottom;
                // The total equals what CalculateHeight returns for the same list and state.
                AutoScrollMinSize = new Size(0, currentY);
                // The timer stops on the first paint in which nothing visible needs animating.
                loading_timer.Enabled = loading_timer_enabled;

                base.OnPaint(e);
            }
        }

        /// <summary>
        /// Draws one bubble inside the slot OnPaint computed: the portrait, an optional sender
        /// name, a rounded background with a tail image, the content through Renderer, and the
        /// status marker for own messages. The slot is the renderer size plus the 56 pixels
        /// GetItemBorderSize adds (32 portrait + 8 gap + 8 inner padding on each side), so the text
        /// rectangle ends up exactly the size Renderer measured.
        /// </summary>
        private void MsgBorderBuilder(MsgPaintEventArgs e)
        {
            const int PORTRAIT_WIDTH = 32;
            const int PADDING = 8;

            int offset, width;
            int tmpTop = 0;
            // The sender is looked up again on every paint of each visible message.
            UserProfile user = GetUserInfo(e.Msg.Source.Sender);
            Image image = user.Face;
            // The nickname is shown when set, otherwise the user id; the same text is drawn as the
            // sender name in groups and passed to DrawNickName when there is no face image.
            string text = string.IsNullOrEmpty(user.NickName) ? user.UserID : user.NickName;
            if (!e.Msg.Source.IsFromSelf)
            {
                // Others' messages put the portrait at the top-left of the slot.
                Rectangle iconRect = new Rectangle(e.ClipRectangle.Location, new Size(PORTRAIT_WIDTH, PORTRAIT_WIDTH));
                _portraitRectangle[e.Msg] = iconRect;
                if (image == null)
                {
                    ColorHelper.DrawNickName(e.Graphics, iconRect, text, iconRect.Size, more_news_font);
                }
                else
                {
                    // The face is cut to an ellipse each time it is drawn, and the cut copy is
                    // released after drawing.
                    image = ColorHelper.CutEllipse(image, new Rectangle(0, 0, image.Width, image.Height), image.Size);
                    e.Graphics.DrawImage(image, iconRect, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                    image.Dispose();
                }

                // Content starts after the portrait and the gap, 40 pixels in.
                offset = e.ClipRectangle.X + PORTRAIT_WIDTH + PADDING;

                width = e.ClipRectangle.Width - (PORTRAIT_WIDTH + PADDING);
                if (ConversationType == ConversationType.Group)
                {
                    // The name row reaches to the control's right edge, minus 17 while the
                    // scrollbar is visible.
                    Rectangle nameLabelRectangle = new Rectangle(offset, e.ClipRectangle.Top, Width - offset - (VerticalScroll.Visible ? 17 : 0), time_font.Height);
                    using (Brush brush = new SolidBrush(SystemColors.ControlDark))
                    {
                        e.Graphics.DrawString(text, time_font, brush, nameLabelRectangle);
                    }

                    // Pushes the bubble down by the name row; this is the extra time_font.Height +
                    // 8 that GetItemBorderSize reserves for group messages from others.
                    tmpTop = time_font.Height + PADDING;
                }
                using (var brush = new SolidBrush(Color.FromArgb(238, 238, 238)))
                {
                    Rectangle backRectangle = new Rectangle(offset, e.ClipRectangle.Top + tmpTop, width, e.ClipRectangle.Height - tmpTop);
                    Image pic = Properties.Resources.msgLeft;
                    // The tail sits just left of the bubble, 8 pixels down and overlapping it by
                    // one pixel; the bubble is filled afterwards over that column.
                    Rectangle picRectangle = new Rectangle(backRectangle.X - pic.Width + 1, backRectangle.Y + 8, pic.Width, pic.Height);
                    e.Graphics.DrawImage(pic, picRectangle);
                    pic.Dispose();

                    GdiHelper.FillRoundRectangle(e.Graphics, backRectangle, brush, 8);
                }

                // Inner padding of 8 on each side. Example: slot width 176 gives 176 - 40 - 16 =
                // 120 for the content.
                offset += PADDING;
                tmpTop += PADDING;
                width -= PADDING * 2;

                Rectangle textRectangle = new Rectangle(offset, e.ClipRectangle.Top + tmpTop, width, e.ClipRectangle.Height - tmpTop - PADDING);
                // Mouse events for this message are forwarded to Renderer in coordinates relative
                // to this rectangle.
                _msgCollectionRectangle[e.Msg] = textRectangle;
                ChatUIMessageRendererEventArgs re = new ChatUIMessageRendererEventArgs(e.Msg, e.Graphics, textRectangle);

                Renderer.OnPaint(re);
                // Continuous means the renderer wants further frames, so the timer must keep
                // repainting.
                if (re.Continuous)
                    loading_timer_enabled = true;
            }
            else
            {
                // Own messages put the portrait at the right end of the slot.
                Rectangle iconRect = new Rectangle(e.ClipRectangle.Right - PORTRAIT_WIDTH, e.ClipRectangle.Top, PORTRAIT_WIDTH, PORTRAIT_WIDTH);
                _portraitRectangle[e.Msg] = iconRect;
                if (image == null)
                {
                    ColorHelper.DrawNickName(e.Graphics, iconRect, text, iconRect.Size, more_news_font);
                }
                else
                {
                    image = ColorHelper.CutEllipse(image, new Rectangle(0, 0, image.Width, image.Height), image.Size);
                    e.Graphics.DrawImage(image, iconRect, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                    image.Dispose();
                }

                offset = PADDING;
                using (var brush = new SolidBrush(Color.FromArgb(238, 238, 238)))
                {
                    // The bubble runs from the slot's left edge to 8 pixels before the portrait.
                    Rectangle backRectangle = new Rectangle(e.ClipRectangle.Left, e.ClipRectangle.Top + tmpTop, e.ClipRectangle.Width - offset - PORTRAIT_WIDTH, e.ClipRectangle.Height - tmpTop);
                    Image pic = Properties.Resources.msgRight;
                    // The tail overlaps the bubble's right edge by one pixel.
                    Rectangle picRectangle = new Rectangle(backRectangle.X + backRectangle.Width - 1, backRectangle.Y + 8, pic.Width, pic.Height);
                    e.Graphics.DrawImage(pic, picRectangle);
                    pic.Dispose();

                    GdiHelper.FillRoundRectangle(e.Graphics, backRectangle, brush, 8);
                }
                tmpTop += PADDING;

                // Example: an own slot of 176 by 56 gives a text rectangle 176 - 8 - 32 - 16 = 120
                // wide and 56 - 8 - 8 = 40 high, the size the renderer measured.
                Rectangle textRectangle = new Rectangle(e.ClipRectangle.Left + offset, e.ClipRectangle.Top + tmpTop, e.ClipRectangle.Width - offset - PORTRAIT_WIDTH - PADDING * 2, e.ClipRectangle.Height - tmpTop - PADDING);
                _msgCollectionRectangle[e.Msg] = textRectangle;

                ChatUIMessageRendererEventArgs re = new ChatUIMessageRendererEventArgs(e.Msg, e.Graphics, textRectangle);

                Renderer.OnPaint(re);
                if (re.Continuous)
                    loading_timer_enabled = true;

                // Status markers are drawn outside the slot, 8 pixels to its left and vertically
                // centered.
                switch (e.Msg.Status)
                {
                    case MessageStatus.Failure:
                        Bitmap resource = Properties.Resources.load_failure;
                        Rectangle iconRectangle = new Rectangle(e.ClipRectangle.Left - resource.Width - PADDING,
                            e.ClipRectangle.Top + (e.ClipRectangle.Height - resource.Height) / 2, resource.Width, resource.Height);
                        e.Graphics.DrawImage(resource, iconRectangle);
                        resource.Dispose();
                        // Recorded so that hovering shows msg.Error in a tooltip and clicking
                        // raises RetrySendMsging.
                        _failureRectangle[e.Msg] = iconRectangle;
                        break;
                    case MessageStatus.Sending:
                        // Draws whatever frame the shared animated bitmap is currently on.
                        Image loadingImage = loading_icon;
                        e.Graphics.DrawImage(loadingImage,
                            e.ClipRectangle.Left - loadingImage.Width - PADDING,
                            e.ClipRectangle.Top + (e.ClipRectangle.Height - loadingImage.Height) / 2);
                        break;
                }
            }
        }

        /// <summary>
        /// Turns the renderer's content size into a slot size. Example: content 120 by 40 becomes
        /// 176 by 56 for own messages and for others outside groups. Others' group messages add
        /// time_font.Height + 24 to the height instead of 16, to make room for the name row.
        /// </summary>
        private Size GetItemBorderSize(IMsg msg)
        {
            int margin = 8;
            Size size = Renderer.GetItemBorderSize(msg);
            if (msg.Source.IsFromSelf)
            {
                size = new Size(size.Width + 56, size.Height + margin * 2);
            }
            else
            {
                if (ConversationType == ConversationType.Group)
                    size = new Size(size.Width + 56, size.Height + time_font.Height + margin * 3);
                else
                    size = new Size(size.Width + 56, size.Height + margin * 2);
            }
            return size;
        }
        /// <summary>
        /// 把时间戳转化成字符串
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public virtual string MtimeToString(DateTime dt)
        {
            GregorianCalendar gc = new GregorianCalendar();

            // Checked in order: today, yesterday, same week of this year (weeks start on Sunday),
            // same year, other years. Yesterday wins over the weekday name.
            if (dt.Date == DateTime.Today)
                return dt.ToString("HH:mm");
            else if (dt.Date == DateTime.Today.AddDays(-1))
                return "昨天 " + dt.ToString("HH:mm");
            else if (dt.Year == DateTime.Today.Year &&
                     gc.GetWeekOfYear(dt, CalendarWeekRule.FirstDay, DayOfWeek.Sunday) ==
                     gc.GetWeekOfYear(DateTime.Today, CalendarWeekRule.FirstDay, DayOfWeek.Sunday))
            {
                // Indexed by the numeric DayOfWeek, Sunday being 0, so a Wednesday at 14:05 in the
                // current week gives "星期三 14:05".
                string[] weekDays = { "星期天", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
                return weekDays[Convert.ToInt16(dt.DayOfWeek)] + " " + dt.ToString("HH:mm");
            }
            else if (dt.Year == DateTime.Today.Year)
                return dt.ToString("MM-dd HH:mm");
            else
                return dt.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msg">消息</param>
        public void SendMsg(IMsg msg)
        {
            // Marks the message as the user's own, so it is laid out on the right and shows
            // failure or sending markers.
            msg.Source.IsFromSelf = true;
            MsgCollection.Add(msg);
            Invalidate();
            // The new message is always brought into view, whatever the scroll position.
            ScrollToEnd();
            // Started unconditionally; the next paint stops it if nothing visible is sending or
            // animating.
            loading_timer.Start();
        }
        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="msg">消息</param>
        public void ReceiveMsg(IMsg msg)
        {
            MsgCollection.Add(msg);
            // Jumps to the end only when the view is already at the bottom or has no scrollbar.
            // Otherwise it shows a notice instead. Example: Maximum 1499 and Height 400 count as
            // at the bottom when Value is 1100, since 1100 + 399 = 1499; at 600 the notice
            // appears.
            if (VerticalScroll.Visible && Height < VerticalScroll.Maximum && !(VerticalScroll.Value + Height - 1 == VerticalScroll.Maximum))
            {
                // Restores full opacity for the fade that timer1_Tick runs.
                argb = 255;
                // The notice reads the sender id and the message's ToString text, separated by a
                // colon.
                receive_string = msg.Source.Sender + ":" + msg.ToString();
                label1.Visible = true;
                receive_msg_timer.Enabled = true;
                label1.BackColor = Color.FromArgb(186, 218, 248);
                receive_time = DateTime.Now;
                Invalidate();
            }
            else ScrollToEnd();
        }

        /// <summary>
        /// Alpha used for the notice background and text; it drops by 10 per tick after the hold
        /// time, and the notice hides once it reaches zero or below.
        /// </summary>
        int argb = 255;

        /// <summary>
        /// 鼠标指向控件时触发
        /// </summary>
        /// <param name="e">事件数据</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Stored first, so the next paint can underline the load-more link if the pointer is
            // on it.
            mouse_location = e.Location;
            // Only the first matching branch of this chain runs per move, in this priority: bubble
            // text, leaving a bubble, the load-more link, portraits, then failure icons. For
            // example, leaving a portrait straight onto bubble text skips the portrait branch, so
            // its cursor stays unchanged.
            if (_msgCollectionRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Key != null)
            {
                //在没移开过的一个项中拖动鼠标，e.Location是相对于整个控件的，e是整个控件的事件信息
                //而接下来需要处理的是每一个绘制项的事件，所以需要把坐标相对于这个绘制项来判断
                IMsg tmpMsg = mouse_msg;
                IMsg msg = null;
                Rectangle rct = new Rectangle();
                // Picks the bubble under the pointer; if rectangles overlapped, the last one
                // enumerated would win.
                foreach (var v in _msgCollectionRectangle)
                {
                    if (v.Value.Contains(e.Location))
                    {
                        msg = v.Key;
                        rct = v.Value; 
                    }
                    else
                    {
                    }
                }
                // Moves inside the same bubble go to the renderer in local coordinates. Example: a
                // rectangle at (60, 200) and the pointer at (75, 230) give (15, 30).
                if (mouse_msg == msg && msg != null)
                {
                    MouseEventArgs me = new MouseEventArgs(e.Button, e.Clicks, e.X - rct.Left, e.Y - rct.Top, e.Delta);
                    Renderer.OnMouseMove(msg, me);
                }
                else
                {
                    // Crossing from one bubble to another sends a leave to the old one before the
                    // enter to the new one.
                    if (tmpMsg != null) Renderer.OnMouseLeave(tmpMsg, EventArgs.Empty);
                    if (msg != null) Renderer.OnMouseEnter(msg, EventArgs.Empty);
                }
                mouse_msg = msg;
            }
            else if (mouse_msg != null)
            {
                Renderer.OnMouseLeave(mouse_msg, EventArgs.Empty);
                mouse_msg = null;
            }
            else if (!is_more_news && more_news_rect.Contains(e.Location))
            {
                is_more_news = true;
                Cursor = Cursors.Hand;
                Invalidate();
            }
            else if (is_more_news && !more_news_rect.Contains(e.Location))
            {
                is_more_news = false;
                Cursor = Cursors.Default;
                Invalidate();
            }
            else if (_portraitRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Key != null)
            {
                // Hovering a portrait only changes the cursor; no click handling uses it.
                _portrait_msg = _portraitRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Key;
                Cursor = Cursors.Hand;
            }
            else if (_portrait_msg != null)
            {
                _portrait_msg = null;
                Cursor = Cursors.Default;
            }
            else if (_failureRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Key != null)
            {
                Rectangle rect = _failureRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Value;
                IMsg msg = _failureRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Key;
                // Shows the tooltip once per entry onto an icon, at the icon's bottom-right
                // corner.
                if (!(mouse_failure_msg == msg))
                    toolTip1.Show(msg.Error, this, rect.Right, rect.Bottom);
                mouse_failure_msg = msg;
                Cursor = Cursors.Hand;
            }
            else if (mouse_failure_msg != null)
            {
                mouse_failure_msg = null;
                toolTip1.Hide(this);
                Cursor = Cursors.Default;
            }
            base.OnMouseMove(e);
        }
        /// <summary>
        /// 响应加载更多消息事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnLoadMoreNews(EventArgs e)
        {
            LoadMoreNews?.Invoke(this, e);
        }
        /// <summary>
        /// 获取Item气泡的最大宽度。
        /// </summary>
        /// <returns></returns>
        public int GetBorderMaxWidth()
        {
            // Example: width 400 with the scrollbar visible gives 400 - 17 - 56 - 16 = 311. The 56
            // is the width GetItemBorderSize adds around the content.
            int width = Width - (VerticalScroll.Visible ? 17 : 0) - 56 - 16;
            return width;
        }
        /// <summary>
        /// 添加更多消息
        /// </summary>
        /// <param name="messages"></param>
        public void Append(IEnumerable<IMsg> messages)
        {
            // A null or empty sequence inserts nothing, though the size-change handling below
            // still runs.
            IMsg[] list = messages is null ? null : messages.ToArray();
            if (list != null && list.Length != 0)
            {
                // This is the scroll range set by the last paint or ScrollToEnd.
                int oldHeight = AutoScrollMinSize.Height;
                // Older messages go in front, keeping the order of the given sequence.
                MsgCollection.InsertRange(0, list);
                int current = CalculateHeight();
                if (current > Height)
                {
                    AutoScrollMinSize = new Size(0, current);
                    int difference = current - oldHeight;
                    // Keeps the same messages on screen after older ones are inserted above them.
                    // For example, if the old height was 1000, the new height is 1600 and the view
                    // was at 0, the value becomes 600, so the view stays on the message that was
                    // at the top. It goes no further than the last full page, as in ScrollToEnd:
                    // after a load or into an empty view the old height is 0.
                    VerticalScroll.Value = Math.Min(VerticalScroll.Value + difference, current - Height);
                }
            }
            OnSizeChanged(EventArgs.Empty);
        }
        /// <summary>
        /// 鼠标按下时触发
        /// </summary>
        /// <param name="e">事件数据</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The load-more link is checked first; a click there raises LoadMoreNews and nothing
            // else.
            if (more_news_rect.Contains(e.Location))
            {
                OnLoadMoreNews(EventArgs.Empty);
            }
            else
            {
                // A failure icon was clicked: handlers of RetrySendMsging see the message while it
                // is still marked Failure, and afterwards it is switched to Sending and repainted
                // with a spinner.
                IMsg msg = _failureRectangle.FirstOrDefault(x => x.Value.Contains(e.Location)).Key;
                if (msg != null)
                {
                    ChatUIItemEventArgs args = new ChatUIItemEventArgs(msg);
                    RetrySendMsging?.Invoke(this, args);
                    msg.Status = MessageStatus.Sending;
                    Invalidate();
                }
                else
                {
                    // Copied first, so a repaint triggered by the renderer, which clears and
                    // refills the dictionary, cannot disturb the loop.
                    var list = _msgCollectionRectangle.ToArray();
                    foreach (var kvp in list)
                    {
                        if (kvp.Value.Contains(e.Location))
                        {
                            //在没移开过的一个项中拖动鼠标，e.Location是相对于整个控件的，e是整个控件的事件信息
                            //而接下来需要处理的是每一个绘制项的事件，所以需要把坐标相对于这个绘制项来判断
                            MouseEventArgs me = new MouseEventArgs(e.Button, e.Clicks, e.X - kvp.Value.Left, e.Y - kvp.Value.Top, e.Delta);
                            Renderer.OnMouseDown(kvp.Key, me);
                        }
                        else
                        {
                        }
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 鼠标离开时触发
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control closes any open bubble hover, so enter and leave calls stay
            // paired.
            if (mouse_msg != null)
            {
                Renderer.OnMouseLeave(mouse_msg, EventArgs.Empty);
                mouse_msg = null;
            }
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// 鼠标滚轮
        /// </summary>
        /// <param name="e">传递数据</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }
        /// <summary>
        /// 鼠标悬停时触发
        /// </summary>
        /// <param name="e">传递数据</param>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
        }



        private void timer1_Tick(object sender, EventArgs e)
        {
            // Ticks every 60 ms. After the 3000 ms hold, alpha falls by 10 per tick: 255, 245,
            // down to 5, then -5. That is 26 fading ticks before the next tick hides the notice
            // and stops the timer.
            if ((DateTime.Now - receive_time).TotalMilliseconds > receive_show_time)
            {
                if (argb <= 0)
                {
                    receive_msg_timer.Enabled = false;
                    label1.Visible = false;
                }
                else
                {
                    Color color = Color.FromArgb(argb, 186, 218, 248);
                    label1.BackColor = color;
                    argb -= 10;
                }
            }
        }

        private void label1_Paint(object sender, PaintEventArgs e)
        {
            // The text is drawn in black with the same alpha as the background, so both fade
            // together; the margin centers the text vertically.
            if (argb > 0)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(argb, 0, 0, 0)))
                {
                    int margin = (label1.Height - label1.Font.Height) / 2;
                    e.Graphics.DrawString(receive_string, label1.Font, brush, margin, margin);
                }
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // Clicking the notice jumps to the newest message and hides the notice at once.
            ScrollToEnd();
            label1.Visible = false;
        }

        private void loading_timer_Tick(object sender, EventArgs e)
        {
            // Every 40 ms it steps the animated bitmap and repaints the whole view; OnPaint
            // decides whether the timer keeps running.
            ImageAnimator.UpdateFrames(loading_icon);
            Invalidate();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components holds both timers and the tooltip, so disposing it releases all of them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows窗体设计器始终中需要的方法

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.receive_msg_timer = new System.Windows.Forms.Timer(this.components);
            this.loading_timer = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(3, 127);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(147, 12);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Visible = false;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            this.label1.Paint += new System.Windows.Forms.PaintEventHandler(this.label1_Paint);
            // 
            // receive_msg_timer
            // 
            this.receive_msg_timer.Interval = 60;
            this.receive_msg_timer.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // loading_timer
            // 
            this.loading_timer.Interval = 40;
            this.loading_timer.Tick += new System.EventHandler(this.loading_timer_Tick);
            // 
            // ChatUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.label1);
            this.Name = "ChatUI";
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer receive_msg_timer;
        private System.Windows.Forms.Timer loading_timer;
        private System.Windows.Forms.ToolTip toolTip1;
        #endregion
    }
}
