/*
 * Event data for an outgoing message. The message is fixed at construction, while Callback can be
 * attached afterward.
 */
using System;

namespace TorsaNor.Foundation
{
    public class MsgSendingEventArgs:EventArgs
    {
        public MsgSendingEventArgs(IMessage message)
        {
            Message = message;
        }

        public IMessage Message { get; }

        public CommCallback<IMessage> Callback { get; set; }
    }
}
