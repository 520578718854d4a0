/*
 * Base class for chat item renderers: subclasses report an item's size and paint it, and they may
 * override the empty mouse handlers. ChatUI must be assigned before Cursor, ShowContextMenu or any
 * subclass member that uses it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    public abstract class MessageRenderer
    {
        public abstract Size GetItemBorderSize(IMsg msg);

        internal ChatUI ChatUI { get; set; }

        public virtual void OnPaint(ChatUIMessageRendererEventArgs e)
        {
        }

        public virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
        }

        public virtual void OnMouseEnter(object sender, System.EventArgs e)
        {
        }

        public virtual void OnMouseLeave(object sender, System.EventArgs e)
        {
        }

        public virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
        }


        public void ShowContextMenu(ContextMenu menu)
        {
            // Opens the menu on the chat control at the current mouse position, converted to the
            // control's client coordinates.
            menu.Show(ChatUI, ChatUI.PointToClient(Control.MousePosition));
        }

        private void Invalidate(IMsg msg)
        {

        }

        public Cursor Cursor
        {
            get => ChatUI.Cursor;
            set => ChatUI.Cursor = value;
        }
    }
}
