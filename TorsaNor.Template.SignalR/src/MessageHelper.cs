/*
 * Turns a server message JSON object into a SignalRMessage with typed bodies. Json.NET first fills
 * the raw BodyStr array. In each element, "MsgElem" names the MessageType and "Content" is
 * converted to the matching body class. Template content goes to GetTemplateBody, which picks a
 * template class by "TemplateID".
 */
using Newtonsoft.Json.Linq;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorsaNor.Template.SignalR
{
    public static class MessageHelper
    {
        public static IMessage BuildMessage(JObject json)
        {
            // Body is skipped by the serializer, so it is null until the assignment below.
            var msg = json.ToObject<SignalRMessage>();
            List<MessageBodyInformation> list = new List<MessageBodyInformation>();
            foreach (var b in msg.BodyStr)
            {
                // Enum.Parse accepts a member name or a numeric string. A value matching neither
                // throws ArgumentException, which aborts the whole message.
                MessageType type = (MessageType)Enum.Parse(typeof(MessageType), b["MsgElem"].ToString());
                MessageBodyInformation body = null;
                switch (type)
                {
                    // For Invalid, and for types with no case, body stays null but is still added.
                    // Body therefore keeps one entry per raw element, in the same order.
                    case MessageType.Invalid:
                        break;
                    case MessageType.Text:
                        body = new MessageBodyInformation(type, b["Content"].ToObject<TextMessageBody>());
                        break;
                    case MessageType.Image:
                        body = new MessageBodyInformation(type, b["Content"].ToObject<ImageMessageBody>());
                        break;
                    case MessageType.Template:
                        body = new MessageBodyInformation(type, GetTemplateBody(b["Content"].ToObject<JObject>()));
                        break;
                    case MessageType.File:
                        body = new MessageBodyInformation(type, b["Content"].ToObject<FileMessageBody>());
                        break;
                    case MessageType.Face:
                        body = new MessageBodyInformation(type, b["Content"].ToObject<FaceMessageBody>());
                        break;
                    default:
                        break;
                }
                list.Add(body);
            }
            msg.Body = list.ToArray();
            return msg;
        }

        /// <summary>
        /// TemplateID selects the concrete class, e.g. "dictionary" gives
        /// DictionaryMessageTemplate. Any other id yields an empty TemplateBody, so that element's
        /// fields are dropped.
        /// </summary>
        public static ITemplateBody GetTemplateBody(JObject json)
        {
            string templateID = json["TemplateID"].ToString();
            ITemplateBody ret;
            switch (templateID)
            {
                case "imageNotification":
                    var notification = json.ToObject<ImageNotificationTemplate>();
                    // Command is typed object, so it arrives as a JObject; the card runs it as a
                    // CommandAgentArgument.
                    if (notification.Command is JObject command)
                        notification.Command = command.ToObject<CommandAgentArgument>();
                    ret = notification;
                    break;
                case "dictionary":
                    ret = json.ToObject<DictionaryMessageTemplate>();
                    break;
                case "action_card":
                    ret = json.ToObject<ActionCardTemplate>();
                    break;
                default:
                    ret = new TemplateBody();
                    break;
            }
            return ret;
        }

    }
}
