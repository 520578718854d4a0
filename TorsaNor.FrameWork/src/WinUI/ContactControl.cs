/*
 * Draws a scrollable contact list: group entries come first under one heading, then friend entries
 * are bucketed under A–Z and '#' headings by the first character of their name or its pinyin.
 * Refresh turns the Filter text into drawCollection by matching Id, name or pinyin. OnPaint lays
 * out rows from that list, records each row's on-screen rectangle in item_rect and sets
 * AutoScrollMinSize to the total height. The mouse handlers hit-test those recorded rectangles for
 * hover shading, the hand cursor and ItemClick on double click, so they always reflect the last
 * paint.
 */
using Marmat.Forms.Util;
using Microsoft.International.Converters.PinYinConverter;
using TorsaNor.Foundation;
using TorsaNor.FrameWork.Util;
using TorsaNor.FrameWork.WinHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Rows are painted by hand. Positions are kept in content coordinates and shifted by the
    /// inherited vertical_scroll_value when drawn.
    /// </summary>
    internal class ContactControl : ScrollControl
    {
        /// <summary>
        /// Shared font for headings, names and the not-found message; its Height drives the heading
        /// spacing in OnPaint.
        /// </summary>
        private readonly System.Drawing.Font font = new System.Drawing.Font("微软雅黑", 9);
        /// <summary>
        /// Last pointer position in client coordinates; DrawItemBuilder shades the row that
        /// contains it.
        /// </summary>
        private Point mouse_location = new Point();
        /// <summary>
        /// Row under the pointer as of the last mouse move, so OnMouseMove can tell when the
        /// hovered row changes.
        /// </summary>
        private ContactItem focus_item;
        /// <summary>
        /// Starts empty, so no filtering applies until Filter is set.
        /// </summary>
        private string filter = "";

        public ContactControl()
        {
            this.InitializeComponent();
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.Opaque, false);
            this.SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            // Starts as the same list object as ContactCollection, so items added to that list
            // show up without a Refresh; Refresh later reassigns it from the current Filter.
            this.drawCollection = this.ContactCollection;
        }

        /// <summary>
        /// Full source list. Painting reads drawCollection instead, so replacing this list object
        /// takes effect only on the next Refresh.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ContactItem> ContactCollection { get; set; } = new List<ContactItem>();

        public string Filter
        {
            get => filter;
            set
            {
                // Setting the same text again does nothing; a change rebuilds drawCollection and
                // repaints at once through Refresh.
                if (!string.Equals(filter, value))
                {
                    filter = value;
                    this.Refresh();
                }
            }
        }

        public event EventHandler<ContactItemEventArgs> ItemClick;
        /// <summary>
        /// Row rectangles in client coordinates, rebuilt on every OnPaint and used by the mouse
        /// handlers for hit testing.
        /// </summary>
        private Dictionary<ContactItem, Rectangle> item_rect = new Dictionary<ContactItem, Rectangle>();
        /// <summary>
        /// Entries actually laid out by OnPaint: the whole ContactCollection when unfiltered,
        /// otherwise the subset chosen by Refresh.
        /// </summary>
        public List<ContactItem> drawCollection;

        /// <summary>
        /// 获取汉字拼音的首字母
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal static string GetPinYin(string str)
        {
            string result = "";

            // Each Chinese character becomes its first listed reading, lowercased and with the
            // trailing tone digit removed; for example, a reading of "ZHANG1" gives "zhang". Any
            // other character is copied with its case kept. An empty string gives an empty result.
            for (int i = 0; i < str.Length; i++)
            {
                if (ChineseChar.IsValidChar(str[i]))
                {
                    ChineseChar c = new ChineseChar(str[i]);
                    // Only the first reading is used when a character has several.
                    result += c.Pinyins[0].TrimEnd('1', '2', '3', '4', '5').ToLower();
                }
                else
                {
                    result += str[i].ToString();
                }
            }
            return result;
        }

        // 绘制联系人
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // Cleared before layout so entries that are no longer drawn cannot be hit by the mouse
            // handlers.
            item_rect.Clear();
            // Copies the list because the groups and contacts queries below are deferred and are
            // enumerated more than once.
            var drawCollection = this.drawCollection.ToList();

            // 没有找到符合的选项
            if (!string.IsNullOrEmpty(this.Filter) && this.ContactCollection.Count > 0 && drawCollection.Count == 0)
            {
                string text = "没有找到\"" + this.Filter + "\"的记录";
                TextRenderer.DrawText(e.Graphics, text, this.font, new Rectangle(8, 0, this.Width - 16, 40), Color.Gray, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }

            // 讨论组
            int y = this.Padding.Top;
            // Fixed row height for every entry; DrawItemBuilder centres its 40-pixel avatar in it.
            int height = 48;
            // Every rectangle below is built as y - scroll, which turns a content position into a
            // client position.
            int scroll = this.vertical_scroll_value;
            int width = (this.Width - 1);
            // Only Group and Friend entries are laid out; entries of any other type are skipped.
            var groups = drawCollection.Where(x => x.Type == ContactsType.Group);
            var contacts = drawCollection.Where(x => x.Type == ContactsType.Friend);

            // The heading and its spacing are added only when at least one group exists. For
            // example, with Padding.Top 0 and a font Height of 17, the heading is drawn at y 8 and
            // y becomes 33, so two groups occupy 33–81 and 81–129.
            if (groups.Count() > 0)
            {
                // 绘制标题
                y += 8;
                Rectangle rect = new Rectangle(8, y - scroll, width, this.font.Height);
                using (Brush brush = new SolidBrush(Color.Gray))
                {
                    e.Graphics.DrawString("群组", this.font, brush, rect);
                }
                y += (this.font.Height + 8);
            }

            // Groups are sorted by name, while friends keep their collection order within each
            // letter.
            foreach (ContactItem item in groups.OrderBy(x => x.Name))
            {
                Rectangle clip_rect = new Rectangle(0, y - scroll, width, height);
                // The stored rectangle is already scroll-shifted, so it can be compared with mouse
                // coordinates directly.
                item_rect[item] = clip_rect;
                y += clip_rect.Height;
                PaintEventArgs eventArgs = new PaintEventArgs(e.Graphics, clip_rect);
                this.DrawItemBuilder(eventArgs, item);
            }

            // 联系人
            string keys = "ABCDEFGHIJKLMNOPQRSTUVWXYZ#";
            var index = new Dictionary<string, List<ContactItem>>();
            foreach (ContactItem item in contacts)
            {
                string text = string.Empty;
                // Falls back to Id when the name is null or empty.
                if (string.IsNullOrEmpty(item.Name))
                    text = item.Id;
                else
                    text = item.Name;
                // Uppercasing puts lowercase Latin names under the same letter as uppercase ones.
                string key = text[0].ToString().ToUpper();

                // A digit goes to '#'. A character outside A–Z goes under the uppercased first
                // letter of its first pinyin reading if it is Chinese, and under '#' otherwise.
                if (int.TryParse(key, out int sign))
                    key = "#";
                else if (!keys.Contains(key))
                    key = ChineseChar.IsValidChar(key[0]) ? new ChineseChar(key[0]).Pinyins[0][0].ToString().ToUpper() : "#";

                // Buckets are created only when needed, so only letters that have entries get a
                // heading.
                if (!index.ContainsKey(key))
                    index[key] = new List<ContactItem>();

                var list = index[key];
                list.Add(item);
            }

            // Walking keys instead of the dictionary fixes the order as A to Z, then '#'.
            foreach (char key in keys)
            {
                if (index.ContainsKey(key.ToString()))
                {
                    using Pen pen = new Pen(Color.FromArgb(150, 218, 218, 219));
                    // One-pixel gradient rule above each letter heading, inset 8 pixels from the
                    // left.
                    Rectangle rect = new Rectangle(8, y - scroll, width - 8, 1);
                    using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.FromArgb(100, 218, 218, 219), Color.FromArgb(5, 31, 148, 214), System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
                        e.Graphics.FillRectangle(brush, rect);

                    // Each bucket adds 8 + font Height + 8 pixels of heading before its 48-pixel
                    // rows.
                    y += 8;

                    rect = new Rectangle(8, y - scroll, width, this.font.Height);
                    using (Brush brush = new SolidBrush(Color.Gray))
                        e.Graphics.DrawString(key.ToString(), this.font, brush, rect);
                    y += (this.font.Height + 8);

                    foreach (var item in index[key.ToString()])
                    {
                        Rectangle clip_rect = new Rectangle(0, y - scroll, width, height);
                        item_rect[item] = clip_rect;
                        y += clip_rect.Height;
                        PaintEventArgs eventArgs = new PaintEventArgs(e.Graphics, clip_rect);
                        this.DrawItemBuilder(eventArgs, item);
                    }
                }
            }

            // The scroll range is set from the laid-out content height, so after each paint it
            // follows filtering and item count.
            this.AutoScrollMinSize = new Size(0, y);
            base.OnPaint(e);
        }

        /// <summary>
        /// Draws one row inside e.ClipRectangle: the hover shade, a 40×40 avatar and the name to
        /// its right.
        /// </summary>
        private void DrawItemBuilder(PaintEventArgs e, ContactItem item)
        {
            // No hover shade while the scrollbar is being dragged, even if the pointer crosses
            // rows.
            if (!this.drag_vertical_scroll)
            {
                // 绘制鼠标经过区域
                if (e.ClipRectangle.Contains(mouse_location))
                {
                    var mode = e.Graphics.SmoothingMode;
                    // Antialiasing is switched off for the fill so the rectangle edges stay sharp,
                    // then it is restored.
                    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                    using (Brush brush = new SolidBrush(Color.FromArgb(80, 221, 219, 218)))
                        e.Graphics.FillRectangle(brush, e.ClipRectangle);
                    e.Graphics.SmoothingMode = mode;
                }
            }

            var face = item.Face;

            // 头像
            Size image_size = new Size(40, 40);
            // With the 48-pixel row, space is 4, so the avatar sits at x 9 and 4 pixels below the
            // row top.
            int space = (e.ClipRectangle.Height - image_size.Height) / 2;
            Rectangle image_rect = new Rectangle(space + 5, e.ClipRectangle.Top + space, image_size.Width, image_size.Height);
            if (face != null)
            {
                // Face is replaced by a clipped copy on every paint, disposed once drawn. The
                // stored Face is left as is.
                face = ColorHelper.CutEllipse(face, new System.Drawing.Rectangle(0, 0, face.Width, face.Height), face.Size);
                e.Graphics.DrawImage(face, image_rect, new Rectangle(0, 0, face.Width, face.Height), GraphicsUnit.Pixel);
                face.Dispose();
            }
            else if (item.Type == ContactsType.Friend)
                ColorHelper.DrawNickName(e.Graphics, image_rect, item.Name, image_size, this.font);
            else
            {
                // Groups get a circle coloured from the name, so the same name keeps the same
                // colour, with the group icon centred at its own pixel size.
                using (Brush brush = new SolidBrush(ColorHelper.GetColor(item.Name)))
                    e.Graphics.FillEllipse(brush, image_rect);
                face = TorsaNor.FrameWork.Properties.Resources.group_setting_icon;
                e.Graphics.DrawImage(face, new System.Drawing.Rectangle(image_rect.X + (image_rect.Width - face.Width) / 2,
                    image_rect.Y + (image_rect.Height - face.Height) / 2,
                    face.Width, face.Height),
                    new System.Drawing.Rectangle(0, 0, face.Width, face.Height), GraphicsUnit.Pixel);
            }


            // 绘制名称
            Rectangle name_rect = new Rectangle(image_rect.Right + space, e.ClipRectangle.Top + space, e.ClipRectangle.Width - image_rect.Right - space, e.ClipRectangle.Height - space);
            // With space 4 the name area starts at x 53 and spans the rest of the row; the text is
            // single-line and vertically centred.
            TextRenderer.DrawText(e.Graphics, item.Name, this.font, name_rect, this.ForeColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Rebuilds drawCollection from Filter and repaints through base.Refresh. With no filter it
        /// reuses the ContactCollection object itself; otherwise it builds a new list of entries
        /// whose Id, name or lowercase pinyin contains the filter text.
        /// </summary>
        public override void Refresh()
        {
            var filter = this.Filter;
            List<ContactItem> drawCollection;
            if (string.IsNullOrEmpty(filter))
                drawCollection = this.ContactCollection;
            else
            {
                drawCollection = new List<ContactItem>();
                foreach (var item in this.ContactCollection)
                {
                    // A null name is treated as empty so GetPinYin and Contains always get a
                    // string.
                    string name = item.Name ?? "";
                    string pinyin = GetPinYin(name);
                    // Matching is a case-sensitive substring search, so a lowercase filter can
                    // match the pinyin while an uppercase one matches only Id or name.
                    if ((!string.IsNullOrEmpty(filter)
                        && ((item.Id ?? "").Contains(filter) || name.Contains(filter) || pinyin.Contains(filter))))
                        drawCollection.Add(item);
                }
            }
            this.drawCollection = drawCollection;
            base.Refresh();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // (-1, -1) lies outside every row, so the repaint removes the hover shade.
            mouse_location = new Point(-1, -1);
            this.Invalidate();

            base.OnMouseLeave(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Double clicks on the vertical scrollbar are ignored.
            if (!this.get_vertical_scroll_rectangle().Contains(e.Location))
            {
                // Hit-tests the rectangles from the last paint; only the first row containing the
                // point raises ItemClick, carrying that entry.
                var dic = this.item_rect.ToDictionary(key => key.Key, value => value.Value);
                foreach (var item in dic)
                {
                    if (item.Value.Contains(e.Location))
                    {
                        ContactItemEventArgs eventArgs = new ContactItemEventArgs(item.Key);
                        this.ItemClick?.Invoke(this, eventArgs);
                        break;
                    }
                }
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hit result for this move, compared with the focus_item field below.
            ContactItem focus_item = null;
            mouse_location = e.Location;
            Cursor cursor = Cursors.Default;

            if (!this.get_vertical_scroll_rectangle().Contains(e.Location))
            {
                var dic = this.item_rect.ToDictionary(key => key.Key, value => value.Value);
                foreach (var item in dic)
                {
                    if (item.Value.Contains(e.Location))
                    {
                        focus_item = item.Key;
                        cursor = Cursors.Hand;
                        break;
                    }
                }
            }

            // The cursor is assigned only when it changes.
            if (this.Cursor != cursor)
                this.Cursor = cursor;

            // Repaints only when the hovered row changes, not on every move.
            if (this.focus_item != focus_item)
            {
                this.Invalidate();
                this.focus_item = focus_item;
            }

            base.OnMouseMove(e);
        }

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
            // 
            // ContactControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ContactControl";
            this.Size = new System.Drawing.Size(200, 439);
            this.ResumeLayout(false);

        }
        #endregion


    }

    /// <summary>
    /// 联系人条目，代表联系人或讨论组
    /// </summary>
    public class ContactItem : IContacts
    {
        /// <summary>
        /// 联系人头像
        /// </summary>
        public System.Drawing.Image Face { get; set; }
        /// <summary>
        /// 联系人唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 联系人昵称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 联系人类型
        /// </summary>
        public ContactsType Type { get; set; }
    }

    /// <summary>
    /// Carries the double-clicked entry to ItemClick handlers.
    /// </summary>
    public class ContactItemEventArgs : EventArgs
    {
        public ContactItemEventArgs(ContactItem item)
        {
            this.Item = item;
        }

        public ContactItem Item { get; }
    }
}
