/*
 * Context-menu provider for messages: it supplies the items for a message before the menu shows,
 * then handles the clicked item.
 */
using System.Collections.Generic;

namespace TorsaNor.Foundation.UI
{
    public interface IMessageMenuItem
    {
        IEnumerable<IMenuItem> BeforeShowContextMenu(IMessage message);
        void ItemClick(IMenuItem menuItem, IMessage message);
    }
}
