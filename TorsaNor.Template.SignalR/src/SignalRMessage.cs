/*
 * Two IMessage shapes. ServerMessage is a plain property bag. SignalRMessage keeps the wire form,
 * holding the server time as epoch milliseconds in MessageTime and the bodies as a raw JSON array
 * in BodyStr, and exposes typed views through ServerTime and Body.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using System;
using System.Linq;

namespace TorsaNor.Template.SignalR
{
    public class ServerMessage : IMessage
    {
        public string Id { get; set; }

        public string ConvId { get; set; }

        public ConversationType ConvType { get; set; }

        public string Sender { get; set; }

        public DateTime ClientTime { get; set; }

        [JsonIgnore()]
        public DateTime ServerTime { get ; set ; }

        public bool IsFromSelf { get; set; }

        public bool IsRead { get; set; }

        public MessageBodyInformation[] Body { get; set; }

        /// <summary>
        /// Returns the first body's text, or an empty string when Body is null or empty.
        /// </summary>
        public override string ToString()
        {
            string ret = "";
            if (Body?.Count() > 0)
            {
                ret = Body.First().ToString();
            }
            return ret;
        }
    }

    public class SignalRMessage : IMessage
    {
        /// <summary>
        /// DateTime.MinValue marks that ServerTime has not been computed yet; the first read fills
        /// this cache.
        /// </summary>
        private DateTime _serverTime = DateTime.MinValue;
        public string Id { get; set; }

        public string ConvId { get; set; }

        public ConversationType ConvType { get; set; }

        public string Sender { get; set; }

        public DateTime ClientTime { get; set; }

        [JsonIgnore()]
        public DateTime ServerTime
        {
            get
            {
                // The value is computed once, so changing MessageTime after the first read leaves
                // ServerTime unchanged.
                if (_serverTime == DateTime.MinValue)
                {
                    // This epoch has Unspecified kind, which ToLocalTime treats as UTC. E.g.
                    // MessageTime 1500 gives 1970-01-01 00:00:01.5 UTC, then shifted to local
                    // time.
                    DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    var time = dtStart.AddMilliseconds(MessageTime);
                    _serverTime = time.ToLocalTime();
                }
                return _serverTime;
            }
        }

        [JsonProperty("ServerTime")]
        public long MessageTime { get; set; }

        public bool IsFromSelf { get; set; }

        public bool IsRead { get; set; }

        [JsonIgnore()]
        public MessageBodyInformation[] Body { get; set; }

        /// <summary>
        /// Holds the server's "Body" array as received; MessageHelper.BuildMessage reads it to fill
        /// Body.
        /// </summary>
        [JsonProperty("Body")]
        public JArray BodyStr { get; set; }

        public override string ToString()
        {
            string ret = "";
            if (Body?.Count() > 0)
            {
                ret = Body.First().ToString();
            }
            return ret;
        }
    }
}
