/*
 * Search window over all contacts. The constructor requests the merged user and group list from
 * the main form and refilters once it arrives. Each text change refilters, and Enter or a
 * double-click opens a conversation with the selected match and closes the window with OK.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 搜索联系人：按名称、名称拼音或账号筛选用户和群组，双击或回车打开会话。
    /// </summary>
    public class SearchForm : Form
    {
        private readonly TextBox keyBox = new TextBox { Dock = DockStyle.Top };
        private readonly System.Windows.Forms.ListBox listBox = new System.Windows.Forms.ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
        private IContacts[] contacts = new IContacts[0];

        public SearchForm()
        {
            Text = "搜索";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 400);
            Controls.AddRange(new Control[] { listBox, keyBox });
            keyBox.TextChanged += (s, e) => Filter();
            keyBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) OpenSelected(); };
            listBox.DoubleClick += (s, e) => OpenSelected();
            IMApp.MainForm.GetContacts(args =>
            {
                if (args.Code != 0) return;
                contacts = args.ReturenValue;
                Filter();
            });
        }

        private void Filter()
        {
            var key = keyBox.Text.Trim();
            listBox.Items.Clear();
            // An empty or blank key clears the list instead of showing every contact.
            if (key.Length == 0) return;
            // A contact matches when the key occurs, ignoring case, in its name, its id or the
            // text ContactControl.GetPinYin makes from its name. Null names and ids count as
            // empty.
            listBox.Items.AddRange(contacts.Where(x => (x.Name ?? "").IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0
                || (x.Id ?? "").IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0
                || ContactControl.GetPinYin(x.Name ?? "").IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0).ToArray());
            // Selecting the first match lets Enter in the key box open it without touching the
            // list.
            if (listBox.Items.Count > 0) listBox.SelectedIndex = 0;
        }

        private void OpenSelected()
        {
            if (!(listBox.SelectedItem is IContacts contact)) return;
            IMApp.MainForm.OpenConversation(contact.Id, contact.Type == ContactsType.Group ? ConversationType.Group : ConversationType.C2C);
            DialogResult = DialogResult.OK;
        }
    }
}
