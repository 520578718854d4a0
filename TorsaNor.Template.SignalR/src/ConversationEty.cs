/*
 * Data shape for one conversation as exchanged in JSON. The conversation id travels as "ConvId",
 * and the last message arrives as a raw JSON object in LastMsgString. The typed LastMsg is skipped
 * by the serializer, so it stays null until code converts that object and assigns it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.Foundation;
using System;

namespace TorsaNor.Template.SignalR
{
    public class ConversationEty : IConversation
    {
        [JsonProperty(PropertyName = "ConvId")]
        public string Id { get; set; }

        public string AvatarUri
        {
            get; set;
        }

        public string NickName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "Type")]
        public ConversationType Type
        {
            get; set;
        }

        [JsonProperty(PropertyName = "Owner")]
        public string Owner
        {
            get; set;
        }

        [JsonProperty(PropertyName = "UnReadNum")]
        public long UnReadNum
        {
            get; set;
        }

        [JsonIgnore]
        public IMessage LastMsg
        {
            get; set;
        }

        /// <summary>
        /// The JObject is kept as received, with no conversion to a message type at deserialization
        /// time.
        /// </summary>
        [JsonProperty(PropertyName = "LastMsg")]
        public JObject LastMsgString { get; set; }
    }
}
