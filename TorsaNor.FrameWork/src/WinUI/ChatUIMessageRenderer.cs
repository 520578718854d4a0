/*
 * Routes each chat message to the renderer configured for its kind and forwards sizing, painting
 * and mouse events to that renderer. The renderer is looked up anew on every call and is given
 * this ChatUI before it is used. A right click also collects menu entries from every registered
 * IMessageMenuItem service and shows them at the pointer. The event-argument classes below carry
 * the message along with each paint or event.
 */
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    public class ChatUIMessageRenderer : MessageRenderer
    {
        private ContextMenu menu;

        public ChatUIMessageRenderer(ChatUI chatUI)
        {
            this.ChatUI = chatUI;
        }

        protected MessageRenderer GetMessageRenderer(IMsg msg)
        {
            MessageRenderer renderer;
            // Built-in message types map to fixed keys. A template message uses the TemplateID of
            // its first body element, and any other message asks Configuration with a null key.
            if (msg is TextMsg)
                renderer = Configuration.GetMessageRenderer("text");
            else if (msg is ImageMsg)
                renderer = Configuration.GetMessageRenderer("image");
            else if (msg is FaceMsg)
                renderer = Configuration.GetMessageRenderer("face");
            else if (msg is FileMsg)
                renderer = Configuration.GetMessageRenderer("file");
            else if (msg is TemplateMsg templateMsg)
                renderer = Configuration.GetMessageRenderer((templateMsg.Source.Body[0].Content as ITemplateBody).TemplateID);
            else
                renderer = Configuration.GetMessageRenderer(null);
            // Set on every lookup, because the delegated renderers use ChatUI to invalidate, to
            // read its cursor and colours, and to anchor their menus.
            renderer.ChatUI = this.ChatUI;
            return renderer;
        }

        public override Size GetItemBorderSize(IMsg Item)
        {
            var renderer = GetMessageRenderer(Item);
            return renderer.GetItemBorderSize(Item);
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            var renderer = GetMessageRenderer(e.Msg);
            renderer.OnPaint(e);
        }

        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            var value = sender as IMsg;
            if (value != null)
            {
                var renderer = GetMessageRenderer(value);
                // The message's own renderer handles the click first, for any button, before the
                // shared menu is built.
                renderer.OnMouseDown(sender, e);
                if (e.Button == MouseButtons.Right)
                {
                    var items = SystemCommand.GetServices<IMessageMenuItem>();

                    // The previous right click's menu is closed by now, so it is released here.
                    menu?.Dispose();
                    menu = new ContextMenu();

                    foreach (var item in items)
                    {
                        // A provider may return null or an empty sequence to add nothing; each
                        // entry it returns becomes a menu item whose click goes back to that same
                        // provider with the message source.
                        var menuItems = item.BeforeShowContextMenu(value.Source)?.ToList();
                        menuItems?.ForEach(x =>
                        {
                            menu.MenuItems.Add(x.Name, (item_sender, item_e) => item.ItemClick(x, value.Source));
                        });
                    }
                    // No menu is shown when no provider added an entry.
                    if (menu.MenuItems.Count > 0)
                    {
                        menu.Show(this.ChatUI, this.ChatUI.PointToClient(Control.MousePosition));
                    }
                }
            }
        }

        public override void OnMouseEnter(object sender, EventArgs e)
        {
            var value = sender as IMsg;
            if (value != null)
            {
                var renderer = GetMessageRenderer(value);
                renderer.OnMouseEnter(sender, e);
            }
        }

        public override void OnMouseLeave(object sender, EventArgs e)
        {
            // Resets the cursor before delegating, so a hand cursor set while hovering a link does
            // not stay after the pointer leaves the message.
            Cursor = Cursors.Default;
            var value = sender as IMsg;
            if (value != null)
            {
                var renderer = GetMessageRenderer(value);
                renderer.OnMouseLeave(sender, e);
            }
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            var value = sender as IMsg;
            if (value != null)
            {
                var renderer = GetMessageRenderer(value);
                renderer.OnMouseMove(sender, e);
            }
        }
    }
    public class ChatUIItemEventArgs : EventArgs
    {
        public ChatUIItemEventArgs(IMsg msg)
        {
            this.Msg = msg;
        }

        public IMsg Msg { get; }
    }
    public class ChatUIMessageRendererEventArgs : PaintEventArgs
    {
        public IMsg Msg { get; }

        /// <summary>
        /// Set to true by a renderer whose drawing keeps changing, as FileMessageRenderer does
        /// during a download; it starts false for each paint.
        /// </summary>
        public bool Continuous { get; set; } = false;

        public ChatUIMessageRendererEventArgs(IMsg msg, Graphics graphics, Rectangle clipRect) : base(graphics, clipRect)
        {
            this.Msg = msg;
        }
    }
    public class LoadUserInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Filled in within this assembly; handlers read it through UserId and answer by setting
        /// User.
        /// </summary>
        internal string userId;

        public string UserId => userId;

        public UserProfile User { get; set; }
    }
    internal class MsgPaintEventArgs : PaintEventArgs
    {
        public MsgPaintEventArgs(IMsg msg, Graphics graphics, Rectangle clipRect) : base(graphics, clipRect)
        {
            this.Msg = msg;
        }

        public IMsg Msg { get; }
    }
}
