using System.Collections.Generic;
using System.Linq;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Group.Implementation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Caches the panels share: messages per conversation, profiles and group details, filled from
    /// IMApp.Instance.
    /// </summary>
    internal static class GlobalData
    {
        private static readonly Dictionary<string, UserProfile> userProfileCache = new Dictionary<string, UserProfile>();

        /// <summary>
        /// Keyed by the Conversation instance; when a conversation has an entry, selecting it shows
        /// this list without asking the server.
        /// </summary>
        public static Dictionary<Conversation, List<IMsg>> MsgCollectionCache { get; } = new Dictionary<Conversation, List<IMsg>>();

        public static List<Conversation> Conversations { get; } = new List<Conversation>();

        public static Dictionary<string, IGroupDetailInfo> GroupInfoCache { get; } = new Dictionary<string, IGroupDetailInfo>();

        /// <summary>
        /// Wraps a message by the kind of its first body; a kind without a wrapper gets a plain
        /// one, which the "unsupported message" renderer draws. Null gives null.
        /// </summary>
        public static IMsg GetMessageToMsg(IMessage message)
        {
            if (message == null) return null;
            switch (message.Body?.FirstOrDefault()?.Content)
            {
                case ITextMessageBody _: return new TextMsg(message);
                case IImageMessageBody _: return new ImageMsg(message);
                case IFaceMessageBody _: return new FaceMsg(message);
                case IFileMessageBody _: return new FileMsg(message);
                case ITemplateBody _: return new TemplateMsg(message);
                default: return new Msg<IMessage>(message);
            }
        }

        /// <summary>
        /// Never null: an unknown user (or refresh) gets a request, and until it answers the cached
        /// profile shows the user ID as nickname. The answer fills that same object in place.
        /// </summary>
        public static UserProfile GetUserProfile(string userId, bool refresh = false)
        {
            userProfileCache.TryGetValue(userId, out UserProfile userInfo);
            if (userInfo == null || refresh)
            {
                if (userInfo == null)
                    userProfileCache[userId] = userInfo = new UserProfile { UserID = userId, NickName = userId };
                IMApp.Instance.GetUserProfile(userId, args =>
                {
                    if (args.ReturenValue != null)
                    {
                        userInfo.FaceUrl = args.ReturenValue.FaceUrl;
                        userInfo.Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl));
                        if (!string.IsNullOrEmpty(args.ReturenValue.NickName))
                            userInfo.NickName = args.ReturenValue.NickName;
                    }
                });
            }
            return userInfo;
        }

        /// <summary>
        /// Never null: an uncached group gets a placeholder named by its ID, filled in place when
        /// the group info arrives.
        /// </summary>
        public static IGroupDetailInfo GetGroupInfo(string groupId)
        {
            GroupInfoCache.TryGetValue(groupId, out IGroupDetailInfo info);
            if (info == null)
            {
                var placeholder = new GroupDetailInfo { Id = groupId, Name = groupId };
                GroupInfoCache[groupId] = info = placeholder;
                IMApp.Instance.GroupGetGroupInfo(groupId, args =>
                {
                    if (args.Code == 0) Fill(placeholder, args.ReturenValue);
                });
            }
            return info;
        }

        /// <summary>
        /// Fetches the group again and replaces its cache entry once the answer arrives.
        /// </summary>
        public static void UpdateGroupInfo(string groupId)
        {
            IMApp.Instance.GroupGetGroupInfo(groupId, args =>
            {
                if (args.Code == 0) GroupInfoCache[groupId] = Fill(new GroupDetailInfo(), args.ReturenValue);
            });
        }

        private static GroupDetailInfo Fill(GroupDetailInfo info, IGroupDetailInfo value)
        {
            info.Id = value.Id;
            info.Name = string.IsNullOrEmpty(value.Name) ? value.Id : value.Name;
            info.FaceUrl = value.FaceUrl;
            info.Intro = value.Intro;
            info.OwnerAccount = value.OwnerAccount;
            info.Notification = value.Notification;
            return info;
        }
    }
}
