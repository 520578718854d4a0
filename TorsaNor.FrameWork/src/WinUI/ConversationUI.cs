/*
 * Shows conversations as an owner-drawn list. The DrawItem handler paints each row with a hover or
 * selection background, an avatar, a red unread dot, the title, a short time label for the last
 * message and a second line holding either a stored draft or a last-message preview. Mouse moves
 * store the pointer and invalidate so the hover shade follows it. Row rectangles recorded while
 * drawing are hit-tested on mouse down to set SelectConversation, whose change is re-raised as
 * SelectConversationChange. Group previews get sender names through the LoadUserName event, and
 * GenericObjectCollection exposes Items as a typed IList.
 */
using Marmat.Forms.Skin;
using Microsoft.International.Converters.PinYinConverter;
using TorsaNor.Foundation;
using TorsaNor.FrameWork.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 会话列表
    /// </summary>
    internal class ConversationUI : Marmat.Forms.Skin.ListBox
    {
        /// <summary>
        /// (-1, -1) lies outside every row, so nothing is hover-shaded until the pointer moves in.
        /// </summary>
        private Point mouse_location = new Point(-1, -1);
        /// <summary>
        /// Row bounds recorded while drawing, emptied at the start of each OnPaint and used by
        /// OnMouseDown to find the clicked conversation.
        /// </summary>
        private readonly Dictionary<Conversation, Rectangle> conversation_rect = new Dictionary<Conversation, Rectangle>();
        /// <summary>
        /// Draft text per conversation. The presence of a key, not its content, decides whether a
        /// row shows the draft label instead of the last message.
        /// </summary>
        private readonly Dictionary<Conversation, string> draft_dic = new Dictionary<Conversation, string>();
        public ConversationUI()
        {
            this.InitializeComponent();
            this.DrawItem += ConversationUI_DrawItem;
            // Each ListBox selection change is re-raised as SelectConversationChange with the same
            // arguments.
            this.SelectedIndexChanged += (sender, e) => this.SelectConversationChange?.Invoke(this, e);
        }

        /// <summary>
        /// 设置草稿
        /// </summary>
        /// <param name="conversation"></param>
        /// <param name="content"></param>
        public void SetDraft(Conversation conversation, string content)
        {
            // Overwrites any earlier draft; even an empty string counts as a draft until
            // ClearDraft removes it.
            this.draft_dic[conversation] = content;
        }

        /// <summary>
        /// 获取草稿
        /// </summary>
        /// <param name="conversation"></param>
        /// <returns></returns>
        public string GetDraft(Conversation conversation)
        {
            // Returns an empty string when no draft is stored, so callers cannot tell an empty
            // draft from none.
            if (this.draft_dic.ContainsKey(conversation))
                return this.draft_dic[conversation];
            else
                return string.Empty;
        }

        /// <summary>
        /// 删除草稿
        /// </summary>
        /// <param name="conversation"></param>
        public void ClearDraft(Conversation conversation)
        {
            if (this.draft_dic.ContainsKey(conversation))
                this.draft_dic.Remove(conversation);
        }

        /// <summary>  
        /// 引发大小改变事件  
        /// </summary>  
        internal void OnSizeChanged()
        {
            // Lets code in this assembly run the size-changed handling without an actual resize.
            this.OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raised while drawing a group row whose last message came from someone else; the handler
        /// fills in Name for the given UserId.
        /// </summary>
        public event EventHandler<LoadUserNameEventArgs> LoadUserName;

        /// <summary>
        /// 根据用户ID加载用户名
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private string GetUserName(string userId)
        {
            // Name stays null unless a handler sets it, and string concatenation in the caller
            // treats null as empty.
            LoadUserNameEventArgs eventArgs = new LoadUserNameEventArgs() { userId = userId };
            this.LoadUserName?.Invoke(this, eventArgs);
            return eventArgs.Name;
        }

        /// <summary>
        /// 绘制会话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConversationUI_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Draws one row into e.Bounds: the background, the avatar, the unread dot, the title
            // with the time on the right, and a second line holding the draft or the last-message
            // preview.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // Horizontal gap between the avatar and the text.
            int space = 8;
            using Font font = new System.Drawing.Font("微软雅黑", 9);
            using Font font2 = new System.Drawing.Font("微软雅黑", 9);
            // The row's conversation is looked up by e.Index in the live Items list.
            var conversation = this.ConversationCollection[e.Index];
            var rect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
            this.conversation_rect[conversation] = rect;

            var backcolor = Color.White;
            // Default smoothing keeps the edges of the rectangular fill crisp; high quality is
            // turned back on for avatars and text.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            // The hover shade takes precedence over the selection shade; other rows are white.
            if (rect.Contains(mouse_location))
                backcolor = Color.FromArgb(222, 224, 227);
            else if (conversation == this.SelectConversation)
                backcolor = Color.FromArgb(239, 240, 241);
            using (Brush brush = new SolidBrush(backcolor))
                e.Graphics.FillRectangle(brush, rect);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;


            // 绘制头像
            var face = conversation.Face;
            Size image_size = new Size(42, 42);
            // With ItemHeight 60 the margin is (60 - 42) / 2 = 9, so the avatar is centred
            // vertically and spans left + 9 to left + 51.
            int margin = (rect.Height - image_size.Height) / 2;
            Rectangle picture_rect = new Rectangle(rect.Left + margin, rect.Top + margin, image_size.Width, image_size.Height);
            if (face == null)
            {
                // A null or empty nickname falls back to Id for the initials and the colour.
                string name = conversation.NickName;
                if (string.IsNullOrEmpty(name))
                    name = conversation.Id;
                // C2C rows get a nickname badge. Group and Temporary rows get a name-coloured
                // circle with the group icon centred in it, and other types draw no avatar.
                if (conversation.Type == ConversationType.C2C)
                    ColorHelper.DrawNickName(e.Graphics, picture_rect, name, image_size, font);
                else if (conversation.Type == ConversationType.Group)
                {
                    using (Brush brush = new SolidBrush(ColorHelper.GetColor(name)))
                        e.Graphics.FillEllipse(brush, picture_rect);
                    face = TorsaNor.FrameWork.Properties.Resources.group_setting_icon;
                    e.Graphics.DrawImage(face, new System.Drawing.Rectangle(picture_rect.X + (picture_rect.Width - face.Width) / 2, picture_rect.Y + (picture_rect.Height - face.Height) / 2, face.Width, face.Height), new System.Drawing.Rectangle(0, 0, face.Width, face.Height), GraphicsUnit.Pixel);
                }
                else if (conversation.Type == ConversationType.Temporary)
                {
                    using (Brush brush = new SolidBrush(ColorHelper.GetColor(name)))
                        e.Graphics.FillEllipse(brush, picture_rect);
                    face = TorsaNor.FrameWork.Properties.Resources.group_setting_icon;
                    e.Graphics.DrawImage(face, new System.Drawing.Rectangle(picture_rect.X + (picture_rect.Width - face.Width) / 2, picture_rect.Y + (picture_rect.Height - face.Height) / 2, face.Width, face.Height), new System.Drawing.Rectangle(0, 0, face.Width, face.Height), GraphicsUnit.Pixel);
                }
            }
            else
            {
                // A clipped elliptical copy of the picture is drawn and then disposed;
                // conversation.Face itself is not replaced.
                face = ColorHelper.CutEllipse(face, new System.Drawing.Rectangle(0, 0, face.Width, face.Height), face.Size);
                e.Graphics.DrawImage(face, picture_rect, new Rectangle(0, 0, face.Width, face.Height), GraphicsUnit.Pixel);
                face.Dispose();
            }

            // 绘制未读消息提示
            if (conversation.UnReadNum > 0)
            {
                // A 10×10 dot overlapping the avatar's top-right corner by 5 pixels; with margin 9
                // its top-left is at (left + 46, top + 4).
                Rectangle unread_rect = new Rectangle(rect.Left + margin + image_size.Width - 5, rect.Top + margin - 5, 10, 10);
                e.Graphics.FillEllipse(Brushes.Red, unread_rect);
            }
            // 垂直居中
            int font_space = (rect.Height - (font.Height + font2.Height + 4)) / 2;
            // 绘制标题
            Rectangle name_rect = new Rectangle(rect.Left + margin + image_size.Width + space, rect.Top + font_space, rect.Width - rect.Left - image_size.Width - 60 - space * 3, font.Height);
            // font_space centres the two text lines plus a 4-pixel gap vertically. The title
            // starts at left + 59 and leaves 60 pixels on the right for the time. Only a null
            // NickName falls back to Id here; an empty one draws nothing.
            TextRenderer.DrawText(e.Graphics, conversation.NickName ?? conversation.Id, font, name_rect, System.Drawing.Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            // 绘制发送时间和发送状态
            if (conversation.LastMsg != null)
            {
                // The time takes the 60 pixels right of the title, with the same top and height,
                // right-aligned.
                name_rect = new Rectangle(name_rect.Right, name_rect.Top, 60, name_rect.Height);
                // ClientTime is used when set; DateTime.MinValue marks it as unset and falls back
                // to ServerTime.
                DateTime sendTime = conversation.LastMsg.ClientTime == DateTime.MinValue ? conversation.LastMsg.ServerTime : conversation.LastMsg.ClientTime;
                GregorianCalendar gc = new GregorianCalendar();
                string time;
                // Checked most specific first. Today shows HH:mm, and the previous calendar day
                // shows the yesterday text, whose characters are not format specifiers and print
                // literally. The same Monday-based week in the same month and year shows the
                // weekday name, the same year shows MM/dd, and anything else shows yy/MM/dd.
                if (DateTime.Now.Date == sendTime.Date)
                    time = sendTime.ToString("HH:mm");
                else if ((DateTime.Now.Date - sendTime.Date).Days == 1)
                    time = sendTime.ToString("昨天");
                else if (DateTime.Now.Year == sendTime.Year && DateTime.Now.Month == sendTime.Month && gc.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstDay, DayOfWeek.Monday) == gc.GetWeekOfYear(sendTime, CalendarWeekRule.FirstDay, DayOfWeek.Monday))
                    time = sendTime.ToString("dddd");
                else if (DateTime.Now.Year == sendTime.Year)
                    time = sendTime.ToString("MM/dd");
                else
                    time = sendTime.ToString("yy/MM/dd");
                TextRenderer.DrawText(e.Graphics, time, font2, name_rect, System.Drawing.Color.DarkGray, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }

            // 绘制消息内容
            font_space += font.Height;
            // The preview area runs to the right edge, without the 60-pixel time reservation.
            name_rect = new Rectangle(rect.Left + margin + image_size.Width + space, rect.Top + font_space, rect.Width - rect.Left - image_size.Width - space * 3, font.Height);
            if (this.draft_dic.ContainsKey(conversation))
            {
                string draft = "[草稿]";
                TextRenderer.DrawText(e.Graphics, draft, font2, name_rect, System.Drawing.Color.Red, TextFormatFlags.VerticalCenter);
                // The label's measured width, less 6 pixels, shifts the draft text to start just
                // after the red label.
                int draftSize = TextRenderer.MeasureText(draft, font2, name_rect.Size, TextFormatFlags.NoPadding).Width - 6;
                draft = this.draft_dic[conversation];
                name_rect = new Rectangle(name_rect.X + draftSize, name_rect.Y, name_rect.Width - draftSize, name_rect.Height);
                TextRenderer.DrawText(e.Graphics, draft, font2, name_rect, System.Drawing.Color.DarkGray, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
            else
            {
                // Without a draft, the preview is the last message's ToString text, or empty when
                // there is no message.
                string messageInfo = conversation.LastMsg?.ToString();
                if (conversation.LastMsg != null && conversation.Type == ConversationType.Group)
                {
                    // Group previews name the sender: a fixed self prefix for your own messages,
                    // otherwise the name returned by LoadUserName.
                    if (conversation.LastMsg?.IsFromSelf ?? false)
                        messageInfo = "我:" + messageInfo;
                    else
                        messageInfo = this.GetUserName(conversation.LastMsg.Sender) + ":" + messageInfo;
                }
                // Adds an unread count prefix; for example, UnReadNum 3 gives "[3条] " before the
                // text. It is skipped when the last message is from self or there is no last
                // message.
                if (conversation.UnReadNum > 0 && !(conversation.LastMsg?.IsFromSelf ?? true))
                    messageInfo = $"[{conversation.UnReadNum}条] " + messageInfo;
                TextRenderer.DrawText(e.Graphics, messageInfo, font2, name_rect, System.Drawing.Color.DarkGray, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Every move stores the position and invalidates the whole control so the hover shade
            // follows the pointer.
            this.mouse_location = e.Location;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Far off the left edge, so no row rectangle contains it.
            this.mouse_location = new Point(-1000, -1);
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Hit-tests a copy of the rectangles from the last draw, because selecting raises
            // SelectedIndexChanged and its handlers run inside the loop. Every matching row is
            // selected in turn, so the last match wins.
            var dic = this.conversation_rect.ToDictionary(key => key.Key, value => value.Value);
            foreach (var c in dic)
            {
                if (c.Value.Contains(e.Location))
                {
                    this.SelectConversation = c.Key;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            
            // Emptied before painting so rows that are no longer drawn cannot be hit by
            // OnMouseDown.
            conversation_rect.Clear();
            base.OnPaint(e);
        }

        public event EventHandler SelectConversationChange;

        /// <summary>
        /// 当前选择的会话
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Conversation SelectConversation
        {
            // Reads and writes go straight through to ListBox.SelectedItem, whose
            // SelectedIndexChanged raises SelectConversationChange.
            get => this.SelectedItem as Conversation;
            set
            {
                this.SelectedItem = value;
            }
        }

        /// <summary>
        /// Each read creates a new wrapper over the live Items, so edits made through it change the
        /// list box directly.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GenericObjectCollection<Conversation> ConversationCollection => new GenericObjectCollection<Conversation>(this.Items);

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ItemHeight = 60;
            this.Name = "ConversationUI";
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// 简单的通用泛型集合。
    /// </summary>
    /// <typeparam name="T">对象类型。</typeparam>
    public class GenericObjectCollection<T> : IList<T>
    {
        /// <summary>
        /// Every member forwards to this collection; the wrapper holds no items of its own.
        /// </summary>
        private ObjectCollection collection;

        /// <summary>
        /// 从Winform自定义集合构建泛型集合。
        /// </summary>
        /// <param name="collection">集合。</param>
        public GenericObjectCollection(ObjectCollection collection)
        {
            this.collection = collection;
        }

        /// <summary>
        /// 通过索引查找对象。
        /// </summary>
        /// <param name="index">索引。</param>
        /// <returns>对象。</returns>
        public T this[int index]
        {
            // The getter casts, so an element that is not a T throws here.
            get => (T)this.collection[index];
            set => this.collection[index] = value;
        }

        /// <summary>
        /// 获取元素数量。
        /// </summary>
        public int Count => this.collection.Count;

        /// <summary>
        /// 获取一个值，该值指示集合是否是只读集合。
        /// </summary>
        public bool IsReadOnly => ((System.Collections.IList)this.collection).IsReadOnly;

        /// <summary>
        /// 添加新元素。
        /// </summary>
        /// <param name="item">元素。</param>
        public void Add(T item)
        {
            this.collection.Add(item);
        }

        /// <summary>
        /// 批量添加。
        /// </summary>
        /// <param name="array">数组。</param>
        public void AddRange(IEnumerable<T> array)
        {
            this.collection.AddRange((System.Collections.IEnumerable)array);
        }

        /// <summary>
        /// 清空集合。
        /// </summary>
        public void Clear()
        {
            this.collection.Clear();
        }

        /// <summary>
        /// 是否包含指定元素。
        /// </summary>
        /// <param name="item">元素。</param>
        /// <returns>是否存在。</returns>
        public bool Contains(T item)
        {
            return this.collection.Contains(item);
        }

        /// <summary>
        /// 复制到指定集合。
        /// </summary>
        /// <param name="array">接收复制的集合。</param>
        /// <param name="arrayIndex">插入索引。</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            this.collection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// 获取枚举器。
        /// </summary>
        /// <returns>枚举器。</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // OfType skips nulls and elements that are not T, so enumeration can yield fewer items
            // than Count.
            return this.collection.OfType<T>().GetEnumerator();
        }

        /// <summary>
        /// 获取自动引用对象的索引。
        /// </summary>
        /// <param name="item">元素。</param>
        /// <returns>索引值。</returns>
        public int IndexOf(T item)
        {
            return this.collection.IndexOf(item);
        }

        /// <summary>
        /// 指定位置。
        /// </summary>
        /// <param name="index">位置索引。</param>
        /// <param name="item">元素。</param>
        public void Insert(int index, T item)
        {
            this.collection.Insert(index, item);
        }

        /// <summary>
        /// 移除指定值。
        /// </summary>
        /// <param name="item">值。</param>
        /// <returns>是否移除成功。</returns>
        public bool Remove(T item)
        {
            // Checks membership first so the return value reports whether anything was removed.
            if (this.collection.Contains(item))
            {
                this.collection.Remove(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 移除指定位置。
        /// </summary>
        /// <param name="index">位置。</param>
        public void RemoveAt(int index)
        {
            this.collection.RemoveAt(index);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator yields every element unfiltered.
            return this.collection.GetEnumerator();
        }
    }

    public class LoadUserNameEventArgs : EventArgs
    {
        /// <summary>
        /// Set by ConversationUI before raising LoadUserName; handlers read it through UserId.
        /// </summary>
        internal string userId;
        public string UserId => this.userId;
        /// <summary>
        /// Filled in by the handler and read back by ConversationUI after the event returns.
        /// </summary>
        public string Name { get; set; }
    }
}
