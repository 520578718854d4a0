using TorsaNor.FrameWork;
using TorsaNor.Foundation.Agent;
using TorsaNor.Foundation.UI;
using TorsaNor.Template.Properties;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.Template.Todo
{
    /// <summary>
    /// 待办面板：分页显示当前用户的待办和已办事项。
    /// </summary>
    public class TodoPanel : UserControl, IApplicationPanel
    {
        private const int PageSize = 10;
        /// <summary>
        /// Each row is a fixed 66-pixel strip placed at index times this height, so the third row
        /// on a page starts at y 132.
        /// </summary>
        private const int RowHeight = 66;
        private static readonly Font bold = new Font(DefaultFont, FontStyle.Bold);
        private readonly RadioButton pending = new RadioButton { Text = "待办", Checked = true, Appearance = Appearance.Button, Size = new Size(80, 28) };
        private readonly RadioButton completed = new RadioButton { Text = "已办", Appearance = Appearance.Button, Size = new Size(80, 28) };
        private readonly Panel list = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly PictureBox empty = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly PageControl pager = new PageControl { Dock = DockStyle.Bottom };
        private TodoEntity[] items = new TodoEntity[0];

        public TodoPanel()
        {
            Size = new Size(400, 500);
            BackColor = Color.White;
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] { pending, completed });
            // Docking is laid out from the last added control backwards. The pager and button bar
            // claim their edges before the fill-docked list and empty picture, and only one of
            // those two is visible at a time.
            Controls.AddRange(new Control[] { list, empty, top, pager });
            // Fires once for each switch between the two lists.
            pending.CheckedChanged += (s, e) => LoadData();
            pager.PageIndexChanged += (s, e) => ShowPage();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                LoadData();
        }

        private void LoadData()
        {
            try
            {
                // The radio state is passed to GetList. A null result or any exception leaves an
                // empty array, and an exception's message is shown.
                items = SystemCommand.GetService<ITodo>().GetList(completed.Checked) ?? new TodoEntity[0];
            }
            catch (Exception ex)
            {
                items = new TodoEntity[0];
                MessageBox.Show(ex.Message);
            }
            // CleanState runs on the pager before ShowPage reads PageIndex for the new list.
            pager.CleanState();
            ShowPage();
        }

        private void ShowPage()
        {
            // PageCount rounds up: 23 items give (23 + 9) / 10 = 3 pages, and page index 2 skips
            // 20 and takes the last 3. No items give 0 pages and show the empty picture.
            var page = new PagingSearchResult
            {
                TotalCount = items.Length,
                PageCount = (items.Length + PageSize - 1) / PageSize,
                Data = items.Skip(pager.PageIndex * PageSize).Take(PageSize).ToArray()
            };
            pager.PageCount = page.PageCount;
            empty.Image = completed.Checked ? Resources.no_data : Resources.todo_no_data;
            empty.Visible = page.TotalCount == 0;
            list.Visible = !empty.Visible;
            list.SuspendLayout();
            // The controls are copied to an array first because disposing a child removes it from
            // list.Controls during the loop.
            foreach (Control c in list.Controls.Cast<Control>().ToArray())
                c.Dispose();
            // Scrolling back to the top before adding keeps the row offsets relative to the top of
            // the list rather than to an old scroll position.
            list.AutoScrollPosition = Point.Empty;
            for (int i = 0; i < page.Data.Length; i++)
                list.Controls.Add(BuildItem(page.Data[i], i * RowHeight));
            list.ResumeLayout();
        }

        private Control BuildItem(TodoEntity todo, int top)
        {
            // Anchored rather than docked, so the rows count for the list's scroll bar.
            var item = new Panel { Bounds = new Rectangle(0, top, list.ClientSize.Width, RowHeight), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Cursor = todo.Command == null ? Cursors.Default : Cursors.Hand };
            var title = new Label { Text = todo.Title, Location = new Point(10, 6), AutoSize = true, Font = bold };
            var content = new Label { Text = todo.Content, Location = new Point(10, 26), AutoSize = true, ForeColor = Color.DimGray };
            var time = new Label { Text = todo.CreateTime.ToString("yyyy-MM-dd HH:mm"), Image = Resources.time, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleRight, Location = new Point(10, 44), Size = new Size(130, 18), ForeColor = Color.Gray };
            item.Controls.AddRange(new Control[] { title, content, time });
            // Only unfinished items get a 完成 link, placed 50 pixels in from the row's right edge
            // and anchored there as the row widens.
            if (!todo.IsComplete)
            {
                var done = new LinkLabel { Text = "完成", AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(item.Width - 50, 6) };
                done.LinkClicked += (s, e) => Complete(todo);
                item.Controls.Add(done);
            }
            // The row, title and content run the item's command on click, but the time label and
            // the 完成 link do not. The hand cursor appears only on rows with a command.
            EventHandler click = (s, e) => Execute(todo);
            item.Click += click;
            title.Click += click;
            content.Click += click;
            item.Paint += (s, e) => e.Graphics.DrawLine(Pens.Gainsboro, 0, item.Height - 1, item.Width, item.Height - 1);
            return item;
        }

        private void Complete(TodoEntity todo)
        {
            try
            {
                SystemCommand.GetService<ITodo>().Complete(todo.Id);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // The list is reloaded even when completing failed, so it shows whatever the service
            // returns afterwards.
            LoadData();
        }

        private void Execute(TodoEntity todo)
        {
            // No command or no agent registered means the click does nothing.
            var agent = SystemCommand.GetService<ICommandAgent>();
            if (todo.Command != null && agent != null)
                agent.Execution(todo.Command);
        }
    }
}
