/*
 * Shows one conversation's message history in a borderless skinned window, one page at a time,
 * with first, previous, next and last buttons and a keyword search box. Every button and each
 * search change adjusts the page field and calls LoadHistory, which sends the conversation id and
 * type, the current keyword and the page to IMApp. CommCallback receives the reply, replaces the
 * displayed messages, stores the page count and updates the "page/total" label on the UI thread.
 * The page and pageCount fields are shared by all handlers, so the paging rules depend on the last
 * successful reply.
 */
using Marmat.Forms.Skin;
using TorsaNor.Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{

    /// <summary>
    /// Shows one conversation's stored history a page at a time; page -1 asks for the last page,
    /// and pageCount is only known after the first reply.
    /// </summary>
    internal class HistoryForm : Marmat.Forms.Skin.NoneBorderForm
    {
        /// <summary>
        /// 会话
        /// </summary>
        private readonly Conversation conversation;
        private Panel panel1;
        private ChatUI chatUI1;
        private ChatButton chatButton4;
        private ChatButton chatButton3;
        private ChatButton chatButton2;
        private ChatButton chatButton1;
        private Label label1;
        private SearchTextBox searchTextBox1;
        /// <summary>
        /// 当前页
        /// </summary>
        private int page = -1;
        /// <summary>
        /// Total pages from the last successful reply; while it is 0, before any reply arrives, the
        /// previous-page button does nothing.
        /// </summary>
        private int pageCount = 0;
        /// <summary>
        /// 创建实例
        /// </summary>
        /// <param name="conversation">会话对象</param>
        public HistoryForm(Conversation conversation)
        {
            InitializeComponent();

            this.conversation = conversation;
            // The title falls back to the id when NickName is null; HistoryForm_Paint draws it in
            // the top padding.
            this.Text = conversation.NickName ?? conversation.Id;

            // Clicking 末页 sets page to -1 and loads, so the window opens on the newest page.
            chatButton4.PerformClick();
            // Together with the click above, this sends the same request twice when the window
            // opens.
            LoadHistory();
            this.DragParentForm();
        }

        private void HistoryForm_DrawSkinForm(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, this.Width, this.Height));
        }

        /// <summary>
        /// 加载历史消息
        /// </summary>
        private void LoadHistory()
        {
            // The keyword is read from the search box on every request, so paging keeps the active
            // filter; the reply goes to CommCallback.
            IMApp.Instance.GetLoadHistory(conversation.Id, conversation.Type, searchTextBox1.Value, page, CommCallback);
        }

        private void chatButton1_Click(object sender, EventArgs e)
        {
            page = 1;
            LoadHistory();
        }

        private void chatButton2_Click(object sender, EventArgs e)
        {
            // Stops on the first page, and also when at most one page is known, because there is
            // nowhere earlier to go.
            if (page == 1 || pageCount <= 1) return;
            if (page > 1)
            {
                page--;
            }
            else page = pageCount - 1;

            LoadHistory();
        }

        private void chatButton3_Click(object sender, EventArgs e)
        {
            // Does nothing while page is -1, so after opening, searching or 末页, next page only
            // works once a concrete page has been set.
            if (page < pageCount && page >= 1)
            {
                // The upper bound keeps page within pageCount: on page 4 of 5 this moves to 5, and
                // on page 5 nothing happens.
                page++;
                LoadHistory();
            }
        }

        private void chatButton4_Click(object sender, EventArgs e)
        {
            page = -1;
            LoadHistory();
        }

        private void searchTextBox1_ValueChanged(object sender, EventArgs e)
        {
            // A new keyword resets to the last page, because the old page number may not exist in
            // the filtered results.
            page = -1;
            LoadHistory();
        }

        private void CommCallback(CommCallbackEventArgs<LoadHistoryingEventArgs> args)
        {
            // Any non-zero code leaves the list, the label and pageCount unchanged.
            if (args.Code == 0)
            {
                Action action = () =>
                {
                    List<IMsg> imMsg = new List<IMsg>();
                    // Every message is converted before the list is touched, so the displayed
                    // collection is swapped in one step.
                    foreach (var x in args.ReturenValue.Messages)
                    {
                        var msg = GlobalData.GetMessageToMsg(x);

                        imMsg.Add(msg);
                    }

                    // Clear first so a page replaces the previous one instead of being appended to
                    // it.
                    chatUI1.MsgCollection.Clear();
                    chatUI1.MsgCollection.AddRange(imMsg);

                    // pageCount is only updated here, so paging uses the count from the last
                    // successful reply.
                    pageCount = args.ReturenValue.Pages;

                    // A negative page in the reply means the last page, so the label shows the
                    // total instead, for example 5/5.
                    int index = args.ReturenValue.Page < 0 ? args.ReturenValue.Pages : args.ReturenValue.Page;

                    label1.Text = index.ToString() + "/" + args.ReturenValue.Pages.ToString();

                    // Reset the scroll so reading starts at the first message of the new page.
                    this.chatUI1.ScrollToTop();
                };

                // The callback may arrive off the UI thread; if the handle is not created yet, the
                // result is dropped.
                if (this.IsHandleCreated)
                    this.Invoke(action);
            }
        }

        private void chatUI1_LoadUserInfoing(object sender, LoadUserInfoEventArgs e)
        {
            // ChatUI raises this for each sender it needs to show, and the profile is looked up by
            // user id from GlobalData.
            e.User = GlobalData.GetUserProfile(e.UserId, false);
        }

        private void HistoryForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so Escape reaches the form even when a
            // child control has focus.
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        private void label7_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }

        private void HistoryForm_Paint(object sender, PaintEventArgs e)
        {
            // The 30-pixel height matches the form's top padding, which keeps the title above the
            // docked search box.
            Rectangle cRectangle = new Rectangle(10, 0, 200, 30);
            // The skinned form draws its own title in the 30-pixel top padding, and long names are
            // cut with an ellipsis.
            using (Font font = new Font("微软雅黑", 10.5f))
                TextRenderer.DrawText(e.Graphics, this.Text, font, cRectangle, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

        }

        #region 自动生成的代码
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is null unless the designer created a container, so the check avoids
            // disposing nothing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Windows 窗体设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.chatButton4 = new global::TorsaNor.FrameWork.WinUI.ChatButton();
            this.chatButton3 = new global::TorsaNor.FrameWork.WinUI.ChatButton();
            this.chatButton2 = new global::TorsaNor.FrameWork.WinUI.ChatButton();
            this.chatButton1 = new global::TorsaNor.FrameWork.WinUI.ChatButton();
            this.chatUI1 = new global::TorsaNor.FrameWork.WinUI.ChatUI();
            this.searchTextBox1 = new global::TorsaNor.FrameWork.WinUI.SearchTextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.chatButton4);
            this.panel1.Controls.Add(this.chatButton3);
            this.panel1.Controls.Add(this.chatButton2);
            this.panel1.Controls.Add(this.chatButton1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 576);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(684, 35);
            this.panel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(11, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "0/0";
            // 
            // chatButton4
            // 
            this.chatButton4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chatButton4.FocusForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.chatButton4.Location = new System.Drawing.Point(597, 6);
            this.chatButton4.Name = "chatButton4";
            this.chatButton4.Size = new System.Drawing.Size(75, 23);
            this.chatButton4.TabIndex = 3;
            this.chatButton4.Text = "末页";
            this.chatButton4.UseVisualStyleBackColor = true;
            this.chatButton4.Click += new System.EventHandler(this.chatButton4_Click);
            // 
            // chatButton3
            // 
            this.chatButton3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chatButton3.FocusForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.chatButton3.Location = new System.Drawing.Point(516, 6);
            this.chatButton3.Name = "chatButton3";
            this.chatButton3.Size = new System.Drawing.Size(75, 23);
            this.chatButton3.TabIndex = 2;
            this.chatButton3.Text = "下一页";
            this.chatButton3.UseVisualStyleBackColor = true;
            this.chatButton3.Click += new System.EventHandler(this.chatButton3_Click);
            // 
            // chatButton2
            // 
            this.chatButton2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chatButton2.FocusForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.chatButton2.Location = new System.Drawing.Point(435, 6);
            this.chatButton2.Name = "chatButton2";
            this.chatButton2.Size = new System.Drawing.Size(75, 23);
            this.chatButton2.TabIndex = 1;
            this.chatButton2.Text = "上一页";
            this.chatButton2.UseVisualStyleBackColor = true;
            this.chatButton2.Click += new System.EventHandler(this.chatButton2_Click);
            // 
            // chatButton1
            // 
            this.chatButton1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chatButton1.FocusForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.chatButton1.Location = new System.Drawing.Point(354, 6);
            this.chatButton1.Name = "chatButton1";
            this.chatButton1.Size = new System.Drawing.Size(75, 23);
            this.chatButton1.TabIndex = 0;
            this.chatButton1.Text = "首页";
            this.chatButton1.UseVisualStyleBackColor = true;
            this.chatButton1.Click += new System.EventHandler(this.chatButton1_Click);
            // 
            // chatUI1
            // 
            this.chatUI1.AutoScroll = true;
            this.chatUI1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chatUI1.Location = new System.Drawing.Point(0, 98);
            this.chatUI1.Name = "chatUI1";
            this.chatUI1.Size = new System.Drawing.Size(684, 472);
            this.chatUI1.TabIndex = 1;
            this.chatUI1.LoadUserInfoing += new System.EventHandler<TorsaNor.FrameWork.WinUI.LoadUserInfoEventArgs>(this.chatUI1_LoadUserInfoing);
            // 
            // searchTextBox1
            // 
            this.searchTextBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchTextBox1.Location = new System.Drawing.Point(0, 56);
            this.searchTextBox1.Name = "searchTextBox1";
            this.searchTextBox1.Size = new System.Drawing.Size(684, 36);
            this.searchTextBox1.TabIndex = 2;
            this.searchTextBox1.ValueChanged += new System.EventHandler(this.searchTextBox1_ValueChanged);
            // 
            // HistoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(684, 611);
            this.Controls.Add(this.chatUI1);
            this.Controls.Add(this.searchTextBox1);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HistoryForm";
            this.Padding = new System.Windows.Forms.Padding(0, 30, 0, 0);
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "历史记录";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.HistoryForm_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HistoryForm_KeyDown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
