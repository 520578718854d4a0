/*
 * Checked-list dialog for picking contacts. Init stores whether groups may appear and an optional
 * fixed contact list. Open fills the list from that array or, when it is null, asks the main form
 * for all contacts and fills it once the reply has code 0. It then shows the dialog modally and
 * returns the checked items.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 联系人选择器：勾选联系人，确定后返回所选联系人。
    /// Without given contacts it lists those of the main form; groups only when asked for.
    /// </summary>
    public class ContactSelectionForm : Form, IUserSelect
    {
        private readonly CheckedListBox listBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = "Name" };
        private bool isContainGroup;
        private IContacts[] contacts;

        public ContactSelectionForm()
        {
            Text = "选择联系人";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 400);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var bar = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            bar.Controls.AddRange(new Control[] { ok, cancel });
            Controls.AddRange(new Control[] { listBox, bar });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void Init(bool isContainGroup, IContacts[] contacts = null)
        {
            this.isContainGroup = isContainGroup;
            this.contacts = contacts;
        }

        public DialogResult Open(out IContacts[] select_users)
        {
            if (contacts != null)
                Fill(contacts);
            else
                IMApp.MainForm.GetContacts(args => { if (args.Code == 0) Fill(args.ReturenValue); });
            // select_users is filled from the checked items whatever button closed the dialog.
            // Callers must check the returned result, since a cancelled dialog can still report
            // checked contacts.
            var result = ShowDialog();
            select_users = listBox.CheckedItems.Cast<IContacts>().ToArray();
            return result;
        }

        private void Fill(IContacts[] items)
        {
            listBox.Items.Clear();
            // Items are cleared first, so a later fill replaces rather than appends. When
            // isContainGroup is false, every item whose Type is Group is dropped.
            listBox.Items.AddRange(items.Where(x => isContainGroup || x.Type != ContactsType.Group).ToArray());
        }
    }
}
