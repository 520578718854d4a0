/*
 * Pairs a message type tag with a body that must not be null. ToString delegates to that body.
 */
using System;

namespace TorsaNor.Foundation
{
    public class MessageBodyInformation
    {
        public MessageBodyInformation(MessageType msgElem, IMessageBody content)
        {
            // The tag is not checked against the body's actual type.
            MsgElem = msgElem;
            Content = content ?? throw new ArgumentNullException("content");
        }

        public MessageType MsgElem { get; }

        public IMessageBody Content { get; }

        public override string ToString()
        {
            return Content.ToString();
        }
    }
}
