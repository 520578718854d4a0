/*
 * Obsolete forwarding contract with per-kind flags for text, image, file and template, and a
 * method that forwards a message to a conversation.
 */
using System;

namespace TorsaNor.Foundation
{
    [Obsolete("待移除")]
    public interface IMForward
    {
        bool IsAchieveText { get; set; }
        bool IsAchieveImage { get; set; }
        bool IsAchieveFile { get; set; }
        bool IsAchieveTemplate { get; set; }
        void ExecuteForward(string conv_id,ConversationType conv_type, IMessage message);
    }
}
