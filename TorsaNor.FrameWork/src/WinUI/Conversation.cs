using System;
using System.Drawing;
using System.Windows.Forms;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 会话列表中的一项。Equality is by instance, so caches keyed by it treat two objects with
    /// one Id as two conversations.
    /// </summary>
    public class Conversation : IConversation
    {
        public string Id { get; set; }
        public string AvatarUri { get; set; }
        public string NickName { get; set; }
        public ConversationType Type { get; set; }
        public string Owner { get; set; }
        public long UnReadNum { get; set; }
        public IMessage LastMsg { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public Image Face { get; set; }

        /// <summary>
        /// The IConversation this entry was built from, if any.
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// Passed to Configuration.ConversationChange handlers; a handler may set Panel to show a
    /// side panel for the conversation.
    /// </summary>
    public class ConversationChangeEventArgs : EventArgs
    {
        public IConversation Conversation { get; set; }
        public Control Panel { get; set; }
    }
}
