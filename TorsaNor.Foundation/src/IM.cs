using System.Collections.Generic;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// IM应用
    /// 支持插件式App。
    /// </summary>
    public interface IM
    {
        /// <summary>
        /// 当前登录账号。
        /// </summary>
        string UserID { get; }

        /// <summary>
        /// IM服务器地址。
        /// </summary>
        string ServerAddress { get; set; }

        /// <summary>
        /// Credentials used for the IM connection.
        /// </summary>
        string AccessSecret { get; set; }
        string AccessKey { get; set; }

        /// <summary>
        /// Current login state.
        /// </summary>
        LoginStatus Status { get; }



        string GetVersion();

        /// <summary>
        /// 初始化IM。
        /// </summary>
        void Initialization();

        /// <summary>
        /// 反初始化。
        /// </summary>
        void Uninit();

        /// <summary>
        /// 登录。
        /// </summary>
        /// <param name="userID">账号。</param>
        /// <param name="callback">回调。</param>
        void Login(string userID, CommCallback callback = null);

        /// <summary>
        /// 退出登录。
        /// </summary>
        /// <param name="callback">回调。</param>
        void Logout(CommCallback callback = null);

        /// <summary>
        /// 获取置顶的聊天会话。
        /// 只返回已经置顶的。
        /// </summary>
        /// <returns>非阻塞的异步接口，返回IMConversation列表。</returns>
        void GetConversation(CommCallback<IConversation[]> callback);

        /// <summary>
        /// Sends plain text; the result comes back through callback.
        /// </summary>
        void SendMsg(string conv_id, ConversationType conv_type, string message, CommCallback<IMessage> callback = null);

        /// <summary>
        /// 发送表情消息。
        /// </summary>
        /// <param name="conv_id">会话ID。</param>
        /// <param name="conv_type">会话类型。</param>
        /// <param name="index">表情ID。</param>
        void SendFaceMsg(string conv_id, ConversationType conv_type, int index, CommCallback<IMessage> callback = null);

        /// <summary>
        /// Sends an image given by its local path.
        /// </summary>
        void SendPic(string conv_id, ConversationType conv_type, string picPath, CommCallback<IMessage> callback = null);

        /// <summary>
        /// Sends a file given by its local path.
        /// </summary>
        void SendFile(string conv_id, ConversationType conv_type, string fileName, CommCallback<IMessage> callback = null);
        /// <summary>
        /// Sends a message object that is already built. There is no callback, so the result is not
        /// reported here.
        /// </summary>
        void Send(IMessage message);

        /// <summary>
        /// 发送消息模板
        /// </summary>
        /// <param name="conv_id"></param>
        /// <param name="conv_type"></param>
        /// <param name="template"></param>
        /// <param name="callback"></param>
        void SendTemplate(string conv_id, ConversationType conv_type, ITemplateBody template, CommCallback<IMessage> callback = null);

        /// <summary>
        /// 上报消息顺序已读
        /// </summary>
        /// <param name="conv_id">会话账户</param>
        /// <param name="conv_type">会话类型</param>
        /// <param name="callback"></param>
        void MsgReportReaded(string conv_id, ConversationType conv_type, CommCallback callback = null);

        /// <summary>
        /// 获取指定会话的最近15条消息记录。
        /// </summary>
        /// <param name="conv_id">会话ID。</param>
        /// <param name="conv_type">会话类型。</param>
        /// <param name="callback"></param>
        void GetConversationMessage(string conv_id, ConversationType conv_type, CommCallback<IMessage[]> callback);
        /// <summary>
        /// 分页拉取指定会话的历史消息记录。
        /// </summary>
        /// <param name="conv_id">会话ID。</param>
        /// <param name="conv_type">会话类型。</param>
        /// <param name="last_msg">所返回的消息都在该消息之前的数据。</param>
        /// <param name="count">返回数据数量。</param>
        void GetConversationMessage(string conv_id, ConversationType conv_type, IMessage last_msg, int count, CommCallback<IMessage[]> callback);

        /// <summary>
        /// 获取聊天记录。
        /// </summary>
        void GetLoadHistory(string conv_id, ConversationType conversationType, string keyword, int page, CommCallback<LoadHistoryingEventArgs> callback);



        /// <summary>
        /// 创建IM群组。
        /// </summary>
        /// <param name="group_id">群组ID。</param>
        /// <param name="name">群组名称。</param>
        /// <param name="introduction">群说明。</param>
        void GroupCreate(string group_id, string name, string introduction, CommCallback<IGroupDetailInfo> callback = null);
        /// <summary>
        /// 删除群组。
        /// </summary>
        /// <param name="group_id">群ID。</param>
        void GroupDelete(string group_id, CommCallback callback = null);
        /// <summary>
        /// 退出群组。
        /// </summary>
        void GroupQuit(string group_id, CommCallback callback = null);
        /// <summary>
        /// 邀请群聊成员。
        /// </summary>
        /// <param name="group_id">群ID。</param>
        /// <param name="user_ids">成员ID列表。</param>
        void GroupInviteMember(string group_id, string[] user_ids, CommCallback callback = null);
        /// <summary>
        /// 移除群聊成员。
        /// </summary>
        /// <param name="group_id">群ID。</param>
        /// <param name="user_ids">成员ID列表。</param>
        void GroupDeleteMember(string group_id, string[] user_ids, CommCallback callback = null);

        /// <summary>
        /// Returns only base info; use GroupGetGroupInfo to get details.
        /// </summary>
        void GroupGetJoinedGroupList(CommCallback<IGroupBaseInfo[]> callback);
        /// <summary>
        /// Detailed info for a single group.
        /// </summary>
        void GroupGetGroupInfo(string group_id, CommCallback<IGroupDetailInfo> callback);
        /// <summary>
        /// Member list of the group, including roles.
        /// </summary>
        void GroupGetMemberInfoList(string group_id, CommCallback<IGroupMemberInfo[]> callback);

        /// <summary>
        /// 修改群组属性-单个属性设置。
        /// 参考<see cref="GroupModifyGroupInfo(Dictionary{string,object}, CommCallback)"/>
        /// </summary>
        void GroupModifyGroupInfo(string group_id, ModifyGroupInfoEnum infoEnum,
        string value, CommCallback callback = null);
        /// <summary>
        /// 修改群组属性，根据修改内容自动判断具体使用的接口。
        /// </summary>
        /// <param name="args">
        /// Key为群属性名（FaceUri, Name, Introduction, Notification, GroupAddOpt, MaxMemberNum, ApproveOpt）。
        /// Value为属性值。
        /// </param>
        void GroupModifyGroupInfo(Dictionary<string,object> args, CommCallback callback = null);

        /// <summary>
        /// The callback receives a string array; its meaning is not stated here.
        /// </summary>
        void GroupAddMember(string groupId, string[] members, CommCallback<string[]> callback = null);


        /// <summary>
        /// 查询可添加至群聊的成员。
        /// </summary>
        void AddibleMemberList(string group_id, CommCallback<IUserProfile[]> callback);

        /// <summary>
        /// 获取所有未加入的成员。
        /// </summary>
        void UnjoinedMemberList(CommCallback<IUserProfile[]> callback);

        /// <summary>
        /// Gets every user profile.
        /// </summary>
        void GetAllUserProfile(CommCallback<IUserProfile[]> callback);
        /// <summary>
        /// Gets a single profile.
        /// </summary>
        void GetUserProfile(string userID, CommCallback<IUserProfile> callback);
        /// <summary>
        /// 拉取其他用户的资料。
        /// </summary>
        void ProfileGetUserProfileList(string[] user_ids, CommCallback<IUserProfile[]> callback);

        /// <summary>
        /// 修改资料
        /// </summary>
        /// <param name="userId">用户id，如果为空则为自己</param>
        /// <param name="args"></param>
        /// <param name="callback"></param>
        void ModifyUserInfo(string userId, Dictionary<string, object> args, CommCallback callback);

        /// <summary>
        /// 修改头像
        /// </summary>
        /// <param name="userId">用户id，如果为空则为自己</param>
        /// <param name="path"></param>
        /// <param name="callback"></param>
        void ModifyUserFace(string userId, string path, CommCallback callback);

        /// <summary>
        /// 查询部门集合。
        /// </summary>
        void GetDepartmentCollection(CommCallback<IDepartmentItem[]> callback);

        /// <summary>
        /// Members of the given department.
        /// </summary>
        void GetDepartmentMember(string department_id, CommCallback<IUserProfile[]> callback);

        /// <summary>
        /// 拉取好友列表。
        /// </summary>
        void FriendshipGetFriendProfileList(CommCallback<IFriendProfile[]> callback);

        #region 事件

        /// <summary>
        /// 接收到新消息。
        /// </summary>
        event AddRecvNewMsgCallback OnMsgReceive;

        /// <summary>
        /// 发送新消息。
        /// </summary>
        event System.EventHandler<MsgSendingEventArgs> MsgSending;

        /// <summary>
        /// 网络状态变化。
        /// </summary>
        event NetworkStatusListenerCallback OnNetworkStatusListener;

        /// <summary>
        /// 收到新会话列表。
        /// </summary>
        event ReceiveConversationCallback OnReceiveConversation;

        /// <summary>
        /// 帐号踢下线。
        /// </summary>
        event System.EventHandler KickedOffline;

        /// <summary>
        /// 已退出登录的状态。
        /// </summary>
        event System.EventHandler LoggedOut;

        /// <summary>
        /// 已登录的状态。
        /// </summary>
        event System.EventHandler Logined;

        #endregion

        /// <summary>
        /// Resolves an attachment id to an address.
        /// </summary>
        string GetAttachmentUri(string attachment_id);
        
    }
}
