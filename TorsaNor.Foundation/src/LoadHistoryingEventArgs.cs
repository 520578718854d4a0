/*
 * Carries a history request and its answer. The constructor fixes keyword, user, conversation type
 * and page, while Messages and Pages are set later through their setters. ConversationID stays
 * settable after construction.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.Foundation
{
    public class LoadHistoryingEventArgs : EventArgs
    {
        /// <summary>
        /// No argument is validated: null IDs or keyword, and any page number including zero or a
        /// negative one, are stored as given.
        /// </summary>
        public LoadHistoryingEventArgs(string user_id, string conv_id, ConversationType conversationType,
            string keyword, int page)
        {
            Page = page;
            Keyword = keyword;
            UserID = user_id;
            ConversationID = conv_id;
            ConversationType = conversationType;
        }

        public string Keyword { get; }

        /// <summary>
        /// 当前账号ID。
        /// </summary>
        public string UserID { get; }

        /// <summary>
        /// 与谁聊天。
        /// </summary>
        public string ConversationID { get; set; }

        public ConversationType ConversationType { get; }

        /// <summary>
        /// 请求第几条页的聊天记录。
        /// </summary>
        public int Page { get; }

        /// <summary>
        /// 返回的消息列表。
        /// </summary>
        public IEnumerable<IMessage> Messages { get; set; }

        /// <summary>
        /// 一共有多少页的聊天记录。
        /// </summary>
        public int Pages { get; set; }
        
    }
}
