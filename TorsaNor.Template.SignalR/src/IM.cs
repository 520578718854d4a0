/*
 * Client for an instant-messaging service that combines one SignalR hub connection with HTTP
 * requests. Login builds the hub connection with identity headers and registers handlers that turn
 * pushed JSON into messages and conversations and raise events, then starts the connection.
 * Conversation lists, message pages, history, read reports and sends go through hub invocations,
 * while profiles, groups, departments and file uploads go through HttpMessageHelper with this
 * instance. Every send builds a message, raises MsgSending, uploads any file first, invokes
 * "SendMessage" and reports through the event args' Callback. The instance's connection, UserID
 * and Status are shared, so hub calls and user-scoped requests need a completed Login.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace TorsaNor.Template.SignalR
{
    public class IM : Foundation.IM
    {
        public LoginStatus Status { get; set; } = LoginStatus.NotLoggedIn;
        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserID { get; private set; }
        /// <summary>
        /// 服务端地址
        /// </summary>
        public string ServerAddress { get; set; }
        /// <summary>
        /// Login requires this to be non-empty and sends it unchanged as a connection header.
        /// </summary>
        public string AccessSecret { get; set; }
        /// <summary>
        /// Login requires this to be non-empty and sends it as a header; GetAttachmentUri also puts
        /// it unencoded into the query string.
        /// </summary>
        public string AccessKey { get; set; }
        /// <summary>
        /// Stays null until Login; every hub-based method dereferences it, so they must run after
        /// Login. A repeated Login stops and replaces it.
        /// </summary>
        private HubConnection connection;
        #region 回调事件
        /// <summary>
        /// 新消息通知
        /// </summary>
        public event AddRecvNewMsgCallback OnMsgReceive;
        /// <summary>
        /// Raised before each send, after the message object is built. The outcome of the send is
        /// reported through the args' Callback, so a handler can keep the pending message and
        /// update it when the server answers.
        /// </summary>
        public event EventHandler<MsgSendingEventArgs> MsgSending;
        /// <summary>
        /// 网络监听
        /// </summary>
        public event NetworkStatusListenerCallback OnNetworkStatusListener;
        /// <summary>
        /// 会话通知
        /// </summary>
        public event ReceiveConversationCallback OnReceiveConversation;
        /// <summary>
        /// 强制下线通知
        /// </summary>
        public event EventHandler KickedOffline;
        /// <summary>
        /// 退出登录
        /// </summary>
        public event EventHandler LoggedOut;
        /// <summary>
        /// Raised only after the hub connection has started and UserID has been set.
        /// </summary>
        public event EventHandler Logined;
        /// <summary>
        /// HttpMessageHelper.Get is not awaited, so the callback runs on the calling thread once
        /// the request returns. The callback is called without a null check, so it must be
        /// supplied.
        /// </summary>
        public void GetUserProfile(string userID, CommCallback<IUserProfile> callback)
        {
            var arg = new Dictionary<string, object> { { "user_id", userID } };
            var result = HttpMessageHelper.Get<UserProfileEty>(this, "/api/Member/InSingle", arg);
            callback(new CommCallbackEventArgs<IUserProfile>(result.Code, result.Message, result.Data));
        }
        #endregion 回调事件
        /// <summary>
        /// Reads the version of the executing assembly, which is the one containing this class.
        /// </summary>
        public string GetVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return version;
        }
        /// <summary>
        /// Nothing is prepared here; the hub connection is created in Login.
        /// </summary>
        public void Initialization()
        {
        }
        /// <summary>
        /// 登录
        /// </summary>
        public async void Login(string userID, CommCallback callback = null)
        {
            // These checks run before Status changes. Because the method is async void, these
            // exceptions are not returned to the caller's try block; they are raised on the
            // synchronization context.
            if (string.IsNullOrEmpty(this.AccessKey)) throw new ArgumentNullException(nameof(this.AccessKey), "应用标识不能为空");
            if (string.IsNullOrEmpty(this.AccessSecret)) throw new ArgumentNullException(nameof(this.AccessSecret), "应用秘钥不能为空");
            if (string.IsNullOrEmpty(userID)) throw new ArgumentNullException(nameof(userID), "用户ID不能为空");
            this.Status = LoginStatus.Logging;
            try
            {
                // Stopping the previous connection first keeps its handlers from raising events
                // alongside the new connection.
                if (connection != null)
                    await connection.StopAsync();
                connection = new HubConnectionBuilder()
                   .WithUrl(ServerAddress + "/msghub", options =>
                   {
                       // Only the user ID is URL-encoded, which keeps any non-ASCII ID valid as a
                       // header value; the key and secret are sent unchanged.
                       options.Headers.Add("UserID", WebUtility.UrlEncode(userID));
                       options.Headers.Add("AccessKey", this.AccessKey);
                       options.Headers.Add("AccessSecret", this.AccessSecret);
                   })
                   .WithAutomaticReconnect()
                   .Build();


                // Handlers are registered before StartAsync so that no push arriving right after
                // the connection opens is missed.
                connection.On<string>("ReceiveMessage", (message) =>
                {
                    // The payload is a JSON array of message objects, so one push can carry
                    // several messages. If any built message is marked IsFromSelf, the handler
                    // throws and none of that batch reaches OnMsgReceive.
                    var array = JsonConvert.DeserializeObject<JArray>(message);
                    var msgs = array.Select(x => MessageHelper.BuildMessage(x.ToObject<JObject>())).ToArray();
                    if (msgs.Where(x => x.IsFromSelf).Count() > 0)
                    {
                        throw new Exception("新消息来自于自己");
                    }
                    OnMsgReceive?.Invoke(msgs);
                });
                // The server sends this when the same user logs in elsewhere. The stop is started
                // but not awaited, so Status and KickedOffline change before the connection has
                // finished closing.
                connection.On("RepeatLogin", () =>
                {
                    connection.StopAsync();
                    Status = LoginStatus.OffIine;
                    KickedOffline?.Invoke(this, EventArgs.Empty);
                });
                // Each conversation's LastMsg is rebuilt from its LastMsgString before subscribers
                // see the list.
                connection.On<string>("ReceiveConversation", (conv_list) =>
                {
                    var entities = JsonConvert.DeserializeObject<ConversationEty[]>(conv_list);
                    foreach (var item in entities)
                    {
                        item.LastMsg = MessageHelper.BuildMessage(item.LastMsgString);
                    }
                    OnReceiveConversation?.Invoke(entities);
                });
                // UserID is assigned only after the connection starts, so a failed start leaves
                // the previous UserID in place.
                await connection.StartAsync();
                this.Status = LoginStatus.Logined;
                this.UserID = userID;
                Logined?.Invoke(this, EventArgs.Empty);
                callback?.Invoke(new CommCallbackEventArgs(0, ""));
            }
            catch (Exception ex)
            {
                // On failure the status returns to NotLoggedIn and the error goes to the callback.
                this.Status = LoginStatus.NotLoggedIn;
                // Code -1 marks a local failure, such as an unreachable hub or a failed start;
                // ex.Message is passed on unchanged.
                callback?.Invoke(new CommCallbackEventArgs(-1, ex.Message));
            }
        }
        /// <summary>
        /// 退出登录
        /// </summary>
        public async void Logout(CommCallback callback = null)
        {
            // Status changes and LoggedOut fires before the connection stops; the callback is
            // called only after the stop completes.
            this.Status = LoginStatus.NotLoggedIn;
            LoggedOut?.Invoke(this, EventArgs.Empty);
            await connection.StopAsync();
            callback?.Invoke(new CommCallbackEventArgs(0, ""));
        }
        /// <summary>
        /// Only stops the hub connection; Status and UserID are left as they are.
        /// </summary>
        public async void Uninit()
        {
            await connection.StopAsync();
        }
        /// <summary>
        /// Builds the URI as ServerAddress + "/api/file?key=" + AccessKey + "&amp;id=" + id. For
        /// example, address A, key K and id 42 give "A/api/file?key=K&amp;id=42". A null or empty
        /// id gives null rather than a URI.
        /// </summary>
        public string GetAttachmentUri(string attachment_id)
        {
            if (string.IsNullOrEmpty(attachment_id))
                return null;
            else
                return this.ServerAddress + "/api/file?key=" + this.AccessKey + "&id=" + attachment_id;
        }
        /// <summary>
        /// The group ID goes in the argument dictionary and the member IDs go in the body as a JSON
        /// array. The callback's Data is always null; only Code and Message carry the outcome.
        /// </summary>
        public void GroupAddMember(string groupId, string[] members, CommCallback<string[]> callback = null)
        {
            Dictionary<string, object> arg = new Dictionary<string, object>()
            {
                ["group_id"] = groupId,
            };
            JArray array = new JArray(members);
            var result = HttpMessageHelper.HostPerform<string>(HttpType.POST, this, "/api/group/add_member", arg, JsonConvert.SerializeObject(array));
            var response = new CommCallbackEventArgs<string[]>(result.Code, result.Message, null);
            callback?.Invoke(response);
        }
        /// <summary>
        /// The owner is taken from UserID, so this needs a completed Login. The server's group
        /// detail is returned as the callback's data.
        /// </summary>
        public void GroupCreate(string group_id, string name, string introduction, CommCallback<IGroupDetailInfo> callback = null)
        {
            JObject arg = new JObject()
            {
                ["groupID"] = group_id,
                ["name"] = name,
                ["Owner"] = this.UserID,
                ["introduction"] = introduction,
            };
            var result = HttpMessageHelper.HostPerform<GroupDetailInfo>(HttpType.POST, this, "/api/group/create", null, JsonConvert.SerializeObject(arg));
            var response = new CommCallbackEventArgs<IGroupDetailInfo>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }
        /// <summary>
        /// No body is sent; only the group ID is passed in the argument dictionary.
        /// </summary>
        public void GroupDelete(string group_id, CommCallback callback = null)
        {
            Dictionary<string, object> arg = new Dictionary<string, object>
            {
                ["group_id"] = group_id
            };
            var result = HttpMessageHelper.HostPerform<string>(HttpType.POST, this, "/api/group/delete", arg, null);
            var response = new CommCallbackEventArgs(result.Code, result.Message);
            callback?.Invoke(response);
        }
        /// <summary>
        /// Uses the same shape as GroupAddMember: group ID as an argument, user IDs as a JSON array
        /// body. GroupQuit depends on this method.
        /// </summary>
        public void GroupDeleteMember(string group_id, string[] user_ids, CommCallback callback = null)
        {
            Dictionary<string, object> arg = new Dictionary<string, object>
            {
                ["group_id"] = group_id
            };
            JArray array = new JArray(user_ids);
            var result = HttpMessageHelper.HostPerform<string>(HttpType.POST, this, "/api/group/remove_member", arg, JsonConvert.SerializeObject(array));
            var response = new CommCallbackEventArgs<string[]>(result.Code, result.Message, null);
            callback?.Invoke(response);
        }
        public void GroupGetGroupInfo(string group_id, CommCallback<IGroupDetailInfo> callback)
        {
            var arg = new Dictionary<string, object>
            {
                ["group_id"] = group_id
            };
            var result = HttpMessageHelper.Get<GroupDetailInfo>(this, "/api/Group/InSingle", arg);
            var response = new CommCallbackEventArgs<IGroupDetailInfo>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }
        /// <summary>
        /// Scoped to the logged-in user through UserID. The array of details is handed out as
        /// base-info interfaces.
        /// </summary>
        public void GroupGetJoinedGroupList(CommCallback<IGroupBaseInfo[]> callback)
        {
            var arg = new Dictionary<string, object>
            {
                ["user_id"] = UserID,
            };
            var result = HttpMessageHelper.Get<GroupDetailInfo[]>(this, "/api/Group/Joined_Group_List", arg);
            var response = new CommCallbackEventArgs<IGroupBaseInfo[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }
        public void GroupGetMemberInfoList(string group_id, CommCallback<IGroupMemberInfo[]> callback)
        {
            var arg = new Dictionary<string, object>
            {
                ["group_id"] = group_id
            };
            var result = HttpMessageHelper.Get<GroupMemberInfo[]>(this, "/api/group/Member_List", arg);
            var response = new CommCallbackEventArgs<IGroupMemberInfo[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }
        public void GroupQuit(string group_id, CommCallback callback = null)
        {
            // Quitting removes this user from the group's members.
            GroupDeleteMember(group_id, new[] { UserID }, callback);
        }
        /// <summary>
        /// The lambda adapts the plain callback to the string-array callback that GroupAddMember
        /// expects, so the invitee list reaches the server the same way.
        /// </summary>
        public void GroupInviteMember(string group_id, string[] user_ids, CommCallback callback = null)
        {
            GroupAddMember(group_id, user_ids, args => callback?.Invoke(args));
        }
        /// <summary>
        /// The field name comes from the enum member's name, except Announcement, which is sent as
        /// "Notification". For example, Announcement with value "x" gives {"groupID": id,
        /// "Notification": "x"}.
        /// </summary>
        public void GroupModifyGroupInfo(string group_id, ModifyGroupInfoEnum infoEnum, string value, CommCallback callback = null)
        {
            // Sent through the dictionary form; Announcement travels under the key "Notification".
            var args = new Dictionary<string, object>
            {
                ["groupID"] = group_id,
                [infoEnum == ModifyGroupInfoEnum.Announcement ? "Notification" : infoEnum.ToString()] = value
            };
            GroupModifyGroupInfo(args, callback);
        }
        /// <summary>
        /// The whole dictionary is serialized as the JSON body, so each key becomes a field name in
        /// the update request.
        /// </summary>
        public void GroupModifyGroupInfo(Dictionary<string, object> args, CommCallback callback = null)
        {
            string json = JsonConvert.SerializeObject(args);
            var result = HttpMessageHelper.HostPerform<string>(HttpType.POST, this, "/api/group/update", null, json);
            var response = new CommCallbackEventArgs<string>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }
        /// <summary>
        /// Lists users who can be added to the given group, as user profiles.
        /// </summary>
        public void AddibleMemberList(string group_id, CommCallback<IUserProfile[]> callback)
        {
            var arg = new Dictionary<string, object>
            {
                ["group_id"] = group_id
            };
            var result = HttpMessageHelper.Get<UserProfileEty[]>(this, "/api/group/addible_member_list", arg);
            var response = new CommCallbackEventArgs<IUserProfile[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Takes no arguments; returns the full department list.
        /// </summary>
        public void GetDepartmentCollection(CommCallback<IDepartmentItem[]> callback)
        {
            var result = HttpMessageHelper.Get<DepartmentItemEntity[]>(this, "/api/department/list", null);
            var response = new CommCallbackEventArgs<IDepartmentItem[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }

        /// <summary>
        /// The department ID is sent under the key "dept_id".
        /// </summary>
        public void GetDepartmentMember(string department_id, CommCallback<IUserProfile[]> callback)
        {
            var arg = new Dictionary<string, object>
            {
                ["dept_id"] = department_id
            };
            var result = HttpMessageHelper.Get<UserProfileEty[]>(this, "/api/department/user_list", arg);
            var response = new CommCallbackEventArgs<IUserProfile[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Takes no arguments; returns users from the "unjoined_member_list" endpoint.
        /// </summary>
        public void UnjoinedMemberList(CommCallback<IUserProfile[]> callback)
        {
            var result = HttpMessageHelper.Get<UserProfileEty[]>(this, "/api/department/unjoined_member_list", null);
            var response = new CommCallbackEventArgs<IUserProfile[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }

        /// <summary>
        /// The hub returns a JSON string wrapped in HttpResult rather than a typed object. Each
        /// entry's LastMsg is rebuilt from LastMsgString, as in the push handler.
        /// </summary>
        public async void GetConversation(CommCallback<IConversation[]> callback)
        {
            var convStr = await connection.InvokeAsync<string>("GetConversationList");
            var convs = JsonConvert.DeserializeObject<HttpResult<ConversationEty[]>>(convStr);
            foreach (var item in convs.Data)
            {
                item.LastMsg = MessageHelper.BuildMessage(item.LastMsgString);
            }
            callback?.Invoke(new CommCallbackEventArgs<IConversation[]>(convs.Code, convs.Message, convs.Data));
        }

        /// <summary>
        /// A null anchor asks the hub for the starting page of the conversation. conv_type is not
        /// sent. The built list is reversed from the order the server returned, and a non-zero code
        /// yields an empty array instead of null.
        /// </summary>
        public async void GetConversationMessage(string conv_id, ConversationType conv_type, CommCallback<IMessage[]> callback)
        {
            var msgStr = await connection.InvokeAsync<string>("GetConversationMessage", conv_id, null);
            var result = JsonConvert.DeserializeObject<HttpResult<JArray>>(msgStr);
            var messages = new IMessage[0];
            if (result.Code == 0)
            {
                messages = result.Data.Select(x => MessageHelper.BuildMessage(x.ToObject<JObject>())).ToArray();
                messages = messages.Reverse().ToArray();
            }
            callback?.Invoke(new CommCallbackEventArgs<IMessage[]>(result.Code, result.Message, messages));
        }
        /// <summary>
        /// Pages backwards from last_msg by passing its Id as the anchor. count and conv_type are
        /// not sent, so the page size is decided by the hub.
        /// </summary>
        public async void GetConversationMessage(string conv_id, ConversationType conv_type, IMessage last_msg, int count, CommCallback<IMessage[]> callback)
        {
            var msgStr = await connection.InvokeAsync<string>("GetConversationMessage", conv_id, last_msg.Id);
            var result = JsonConvert.DeserializeObject<HttpResult<JArray>>(msgStr);
            var messages = new IMessage[0];
            if (result.Code == 0)
            {
                messages = result.Data.Select(x => MessageHelper.BuildMessage(x.ToObject<JObject>())).ToArray();
                messages = messages.Reverse().ToArray();
            }
            callback?.Invoke(new CommCallbackEventArgs<IMessage[]>(result.Code, result.Message, messages));
        }

        /// <summary>
        /// The page size is fixed at 20. The result's Data is an object holding the message array
        /// under "Data" and the total page count under "PageCount". When the code is non-zero, the
        /// callback's data stays null.
        /// </summary>
        public async void GetLoadHistory(string conv_id, ConversationType conversationType, string keyword, int page, CommCallback<LoadHistoryingEventArgs> callback)
        {
            var msgStr = await connection.InvokeAsync<string>("GetHistoryMessageList", conv_id, keyword, page, 20);
            var result = JsonConvert.DeserializeObject<HttpResult<JObject>>(msgStr);
            var msgs = new List<IMessage>();
            LoadHistoryingEventArgs arg = null;
            if (result.Code == 0)
            {
                var array = result.Data["Data"] as JArray;
                foreach (var item in array)
                {
                    msgs.Add(MessageHelper.BuildMessage(item.ToObject<JObject>()));
                }
                arg = new LoadHistoryingEventArgs(UserID, conv_id, conversationType, keyword, page)
                {
                    Pages = Convert.ToInt32(result.Data["PageCount"]),
                    Messages = msgs
                };
            }
            var e = new CommCallbackEventArgs<LoadHistoryingEventArgs>(result.Code, result.Message, arg);
            callback?.Invoke(e);
        }

        /// <summary>
        /// Marks the conversation read on the hub; conv_type is not sent.
        /// </summary>
        public async void MsgReportReaded(string conv_id, ConversationType conv_type, CommCallback callback = null)
        {
            var str = await this.connection.InvokeAsync<string>("ConvMsgRead", conv_id);
            var result = JsonConvert.DeserializeObject<HttpResult<string>>(str);
            var arg = new CommCallbackEventArgs(result.Code, result.Message);
            callback?.Invoke(arg);
        }

        /// <summary>
        /// The message carries a single face body holding the index and is sent without any upload
        /// step.
        /// </summary>
        public async void SendFaceMsg(string conv_id, ConversationType conv_type, int index, CommCallback<IMessage> callback = null)
        {
            var msg = new ServerMessage()
            {
                Body = new[]
                { new MessageBodyInformation(MessageType.Face, new FaceMessageBody(index)) },
                ConvType = conv_type,
                ConvId = conv_id,
                ClientTime = DateTime.Now,
                IsFromSelf = true,
                Sender = UserID
            };
            var args = new MsgSendingEventArgs(msg);
            MsgSending?.Invoke(this, args);
            var res_json = await connection.InvokeAsync<string>("SendMessage", JsonConvert.SerializeObject(msg));
            var result = JsonConvert.DeserializeObject<HttpResult<string>>(res_json);
            args?.Callback(new CommCallbackEventArgs<IMessage>(result.Code, result.Message, msg));
        }

        /// <summary>
        /// The limit is 28 MB, checked as 28 * 1024 * 1024 = 29,360,128 bytes; a larger file is
        /// rejected with code 7005 before anything else happens. Files that decode as images are
        /// handed to SendPic. For any other file, the callback parameter is used only for this
        /// rejection, and later outcomes go through the MsgSending args.
        /// </summary>
        public async void SendFile(string conv_id, ConversationType conv_type, string fileName, CommCallback<IMessage> callback = null)
        {
            if (!IsSendMsgSize(fileName, 28))
            {
                callback?.Invoke(new CommCallbackEventArgs<IMessage>(7005, "文件大小不能超过28M", null));
                return;
            }
            if (IsImage(fileName))
                this.SendPic(conv_id, conv_type, fileName, callback);
            else
            {
                FileInfo file = new FileInfo(fileName);
                // A missing file gives no send and no callback. FileInfo is never null, so only
                // Exists decides.
                if (file != null && file.Exists)
                {
                    var file_body = new FileMessageBody()
                    {
                        FilePath = fileName,
                        FileSize = file.Length,
                        FileName = file.Name
                    };
                    var msg = new ServerMessage()
                    {
                        Body = new[] { new MessageBodyInformation(MessageType.File, file_body) },
                        Sender = UserID,
                        ClientTime = DateTime.Now,
                        ConvId = conv_id,
                        IsFromSelf = true,
                        ConvType = conv_type
                    };
                    var args = new MsgSendingEventArgs(msg);
                    MsgSending?.Invoke(this, args);
                    // The file is uploaded before the message is sent. On failure, the message is
                    // reported with the upload's code and is never sent to the hub.
                    var result = await HttpMessageHelper.HostPerformAsync<string>(HttpType.Upload, this, "/api/file", null, fileName);
                    if (result.Code != 0)
                    {
                        args?.Callback(new CommCallbackEventArgs<IMessage>(result.Code, result.Message, msg));
                        return;
                    }
                    // The upload's returned data becomes the file body's Url, so the serialized
                    // message refers to the server copy.
                    file_body.Url = result.Data;
                    var res_json = await connection.InvokeAsync<string>("SendMessage", JsonConvert.SerializeObject(msg));
                    var msg_result = JsonConvert.DeserializeObject<HttpResult<string>>(res_json);
                    args?.Callback(new CommCallbackEventArgs<IMessage>(msg_result.Code, msg_result.Message, msg));
                }
            }
        }

        public async void SendMsg(string conv_id, ConversationType conv_type, string message, CommCallback<IMessage> callback = null)
        {
            // Text that is null, empty or whitespace only is refused before MsgSending is raised.
            if (string.IsNullOrEmpty(message?.Trim())) throw new Exception("不能发送空消息");

            var msg = new ServerMessage() { Body = new[] { new MessageBodyInformation(MessageType.Text, new TextMessageBody(message)) }, ConvType = conv_type, ConvId = conv_id, ClientTime = DateTime.Now, IsFromSelf = true };
            msg.Sender = UserID;
            var args = new MsgSendingEventArgs(msg);
            MsgSending?.Invoke(this, args);
            var res_json = await connection.InvokeAsync<string>("SendMessage", JsonConvert.SerializeObject(msg));
            var result = JsonConvert.DeserializeObject<HttpResult<string>>(res_json);
            args?.Callback(new CommCallbackEventArgs<IMessage>(result.Code, result.Message, msg));

        }

        /// <summary>
        /// Repeats the 28 MB check so direct callers get it too. The callback parameter is used
        /// only for that rejection; later outcomes go through the MsgSending args.
        /// </summary>
        public async void SendPic(string conv_id, ConversationType conv_type, string picPath, CommCallback<IMessage> callback = null)
        {
            if (!IsSendMsgSize(picPath, 28))
            {
                callback?.Invoke(new CommCallbackEventArgs<IMessage>(7005, "图片大小不能超过28M", null));
                return;
            }
            var image_body = new ImageMessageBody()
            {
                ThumbUrl = picPath
            };
            using (var image = new Bitmap(picPath))
            {
                double img_width = image.Width;
                double img_height = image.Height;
                // The thumbnail's shorter side is scaled to 198 and the aspect ratio is kept. Only
                // images larger than 198 on both sides are scaled. For example, a 400x300 image
                // gives a height of 198 and a width of 400 * 198 / 300 = 264.
                int fixed_size = 198;
                if (image.Width > fixed_size && image.Height > fixed_size)
                {
                    image_body.ThumbPicHeight = img_height > img_width ? Convert.ToInt32(img_height * (fixed_size / img_width)) : fixed_size;
                    image_body.ThumbPicWidth = img_width > img_height ? Convert.ToInt32(img_width * (fixed_size / img_height)) : fixed_size;
                    // Animated images are not redrawn, since drawing would keep only one frame;
                    // the original path serves as their thumbnail.
                    if (!ImageAnimator.CanAnimate(image))
                    {
                        using (var bitmap = new Bitmap(image_body.ThumbPicWidth, image_body.ThumbPicHeight))
                        {
                            using (Graphics g = Graphics.FromImage(bitmap))
                            {
                                g.SmoothingMode = SmoothingMode.AntiAlias;
                                g.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                            }
                            // The thumbnail is written to the TEMP folder under a new name, so
                            // pictures of the same name from other folders each get their own.
                            var temp_path = Path.GetTempPath();
                            temp_path = Path.Combine(temp_path, Guid.NewGuid().ToString() + Path.GetExtension(picPath));
                            // The GUID name makes a clash unlikely, so this check normally passes.
                            // The temp path is only shown locally until the upload result replaces
                            // ThumbUrl.
                            if (!File.Exists(temp_path))
                                bitmap.Save(temp_path);
                            image_body.ThumbUrl = temp_path;
                        }
                    }
                    else
                        image_body.ThumbUrl = picPath;

                }
                else
                {
                    // Small images keep their own size as the thumbnail size and the original path
                    // as ThumbUrl.
                    image_body.ThumbPicHeight = image.Height;
                    image_body.ThumbPicWidth = image.Width;
                }
                var msg = new ServerMessage()
                {
                    Body = new[] { new MessageBodyInformation(MessageType.Image, image_body) },
                    Sender = UserID,
                    ClientTime = DateTime.Now,
                    ConvId = conv_id,
                    IsFromSelf = true,
                    ConvType = conv_type
                };
                var args = new MsgSendingEventArgs(msg);
                MsgSending?.Invoke(this, args);
                // The original picture is uploaded, not the temp thumbnail. The server answers
                // with orig_id, large_id and thumb_id, which are stored on the image body below.
                var result = await HttpMessageHelper.HostPerformAsync<JObject>(HttpType.Upload, this, "/api/file/upload_image", null, picPath);
                if (result.Code != 0)
                {
                    args?.Callback(new CommCallbackEventArgs<IMessage>(result.Code, result.Message, msg));
                    return;
                }
                image_body.OrigUrl = result.Data["orig_id"].ToString();
                image_body.LargeUrl = result.Data["large_id"].ToString();
                image_body.ThumbId = result.Data["thumb_id"].ToString();
                // ThumbUrl is set to the server's thumbnail id so that the serialized message
                // carries it.
                image_body.ThumbUrl = result.Data["thumb_id"].ToString();
                var res_json = await connection.InvokeAsync<string>("SendMessage", JsonConvert.SerializeObject(msg));
                var msg_result = JsonConvert.DeserializeObject<HttpResult<string>>(res_json);
                // After serializing, ThumbUrl goes back to the local path, so the message handed
                // to the callback shows the local file rather than the server id.
                image_body.ThumbUrl = picPath;
                args?.Callback(new CommCallbackEventArgs<IMessage>(msg_result.Code, msg_result.Message, msg));
            }
        }
        /// <summary>
        /// A missing TemplateID is refused before MsgSending is raised. The template object itself
        /// becomes the message body.
        /// </summary>
        public async void SendTemplate(string conv_id, ConversationType conv_type, ITemplateBody template, CommCallback<IMessage> callback = null)
        {
            if (string.IsNullOrEmpty(template.TemplateID)) throw new Exception("未提供 TemplateID");
            var msg = new ServerMessage()
            {
                Body = new[]
                    { new MessageBodyInformation(MessageType.Template, template) },
                ConvType = conv_type,
                ConvId = conv_id,
                ClientTime = DateTime.Now,
                IsFromSelf = true
            };
            msg.Sender = UserID;
            var args = new MsgSendingEventArgs(msg);
            MsgSending?.Invoke(this, args);
            var res_json = await connection.InvokeAsync<string>("SendMessage", JsonConvert.SerializeObject(msg));
            var msg_result = JsonConvert.DeserializeObject<HttpResult<string>>(res_json);
            args?.Callback(new CommCallbackEventArgs<IMessage>(msg_result.Code, msg_result.Message, msg));
        }
        /// <summary>
        /// Sends an already-built message as is. Unlike the typed senders, it does not set Sender,
        /// ConvId or ClientTime.
        /// </summary>
        public async void Send(IMessage message)
        {
            var args = new MsgSendingEventArgs(message);
            MsgSending?.Invoke(this, args);
            var res_json = await connection.InvokeAsync<string>("SendMessage", JsonConvert.SerializeObject(message));
            var result = JsonConvert.DeserializeObject<HttpResult<string>>(res_json);
            args?.Callback(new CommCallbackEventArgs<IMessage>(result.Code, result.Message, message));
        }

        /// <summary>
        /// A missing file counts as sendable, so the size check never blocks on that. mb is a whole
        /// number of megabytes; 28 gives 29,360,128 bytes.
        /// </summary>
        private bool IsSendMsgSize(string path, int mb)
        {
            if (mb == 0)
                throw new Exception("[mb]不能为0");
            bool isSendMsg = true;
            FileInfo info = new FileInfo(path);
            if (info.Exists)
            {
                long bytes = mb * 1024 * 1024;
                if (info.Length > bytes)
                {
                    isSendMsg = false;
                }
            }
            return isSendMsg;
        }
        /// <summary>
        /// Decoding is the test: a file that fails to load for any reason, including being missing,
        /// is treated as not an image. The image is disposed at once, so the file is not held open.
        /// </summary>
        private bool IsImage(string path)
        {
            try
            {
                Image image = Image.FromFile(path);
                image.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches every member profile; no arguments are sent.
        /// </summary>
        public void GetAllUserProfile(CommCallback<IUserProfile[]> callback)
        {
            var result = HttpMessageHelper.Get<UserProfileEty[]>(this, "/api/member/list", null);
            var response = new CommCallbackEventArgs<IUserProfile[]>(result.Code, result.Message, result.Data);
            callback?.Invoke(response);
        }

        /// <summary>
        /// The user IDs are sent as a JSON array body.
        /// </summary>
        public void ProfileGetUserProfileList(string[] user_ids, CommCallback<IUserProfile[]> callback)
        {
            var result = HttpMessageHelper.HostPerform<UserProfileEty[]>(HttpType.POST, this, "/api/member/profile_list", null, JsonConvert.SerializeObject(user_ids));
            callback?.Invoke(new CommCallbackEventArgs<IUserProfile[]>(result.Code, result.Message, result.Data));
        }

        /// <summary>
        /// Scoped to the logged-in user through UserID.
        /// </summary>
        public void FriendshipGetFriendProfileList(CommCallback<IFriendProfile[]> callback)
        {
            var arg = new Dictionary<string, object> { ["user_id"] = UserID };
            var result = HttpMessageHelper.Get<FriendProfileEty[]>(this, "/api/friend/list", arg);
            callback?.Invoke(new CommCallbackEventArgs<IFriendProfile[]>(result.Code, result.Message, result.Data));
        }

        /// <summary>
        /// Writes UserID into the caller's own dictionary, so the caller sees that key afterwards;
        /// any UserID value it already held is replaced. The whole dictionary becomes the JSON
        /// body.
        /// </summary>
        public void ModifyUserInfo(string userId, Dictionary<string, object> args, CommCallback callback)
        {
            if (string.IsNullOrEmpty(userId))
                throw new Exception("用户标识(userId)不能为空");
            args["UserID"] = userId;
            var result = HttpMessageHelper.HostPerform<string>(HttpType.POST, this, "/api/Member/Update", null, JsonConvert.SerializeObject(args));
            var response = new CommCallbackEventArgs(result.Code, result.Message);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Uploads the file first, then sends its returned data as FaceUrl in a member update. If
        /// the upload code is non-zero, no update is sent and that code reaches the callback.
        /// </summary>
        public async void ModifyUserFace(string userId, string path, CommCallback callback)
        {
            FileInfo file = new FileInfo(path);
            if (file.Exists)
            {
                // A face image must be at most 256 * 1024 = 262,144 bytes. Larger files are shrunk
                // into a uniquely named file under the temp "thumbnail" folder, created if missing.
                long len = 256 * 1024;
                // Files over 0.8 * 1024 * 1024 bytes (838,861 after rounding) are scaled to 30%
                // per side, others to 80%. For example, a 1000x800 picture at 30% becomes 300x240.
                if (file.Length > len)
                {
                    string tempPath = Path.Combine(Path.GetTempPath(), "thumbnail", Guid.NewGuid().ToString() + Path.GetExtension(path));
                    Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
                    double percent;
                    if (file.Length > Convert.ToInt64(0.8 * 1024 * 1024))
                        percent = 0.3;
                    else
                        percent = 0.8;
                    bool res;
                    using (var image = this.ReadImageFile(path))
                        res = this.GetReducedImage(image, percent, tempPath);
                    // If the reduction fails, path is left unchanged and the original file is
                    // uploaded. If the reduced file is still over 262,144 bytes, the method throws
                    // instead.
                    if (res)
                    {
                        var thumbnail_info = new FileInfo(tempPath);
                        if (thumbnail_info.Length > len)
                            throw new Exception("图片过大");
                        path = tempPath;
                    }
                }
            }
            // A path that does not exist reaches the upload unchanged, since the shrink step runs
            // only for existing files.
            var face = await HttpMessageHelper.HostPerformAsync<string>(HttpType.Upload, this, "/api/file", null, path);
            CommCallbackEventArgs e;
            if (face.Code == 0)
            {
                var arg = new JObject()
                {
                    ["FaceUrl"] = face.Data,
                    ["UserID"] = userId
                };
                var result = HttpMessageHelper.HostPerform<string>(HttpType.POST, this, "/api/Member/Update", null, JsonConvert.SerializeObject(arg));
                e = new CommCallbackEventArgs(result.Code, result.Message);
            }
            else
                e = new CommCallbackEventArgs(face.Code, face.Message);
            callback?.Invoke(e);


        }

        /// <summary>
        /// Returns null for a missing path. The image is decoded from an in-memory copy, so it does
        /// not depend on the FileStream closed below; the MemoryStream is left open for the image's
        /// lifetime.
        /// </summary>
        private Image ReadImageFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            else
            {
                // 将图片以字节流形式保存在缓冲区       
                using (FileStream fs = File.OpenRead(path))
                {
                    // The cast limits the buffer to files that fit in an int length.
                    int filelength = (int)fs.Length;
                    Byte[] image = new Byte[filelength];
                    fs.Read(image, 0, filelength);
                    System.Drawing.Image result = System.Drawing.Image.FromStream(new MemoryStream(image));
                    fs.Close();
                    return result;
                }
            }
        }
        /// <summary>
        /// The abort callback never aborts. The result is always saved as JPEG, whatever extension
        /// targetFilePath has. Any exception while scaling or saving gives false instead of
        /// propagating.
        /// </summary>
        private bool GetReducedImage(Image img, double Percent, string targetFilePath)
        {
            try
            {
                Image.GetThumbnailImageAbort abort = new Image.GetThumbnailImageAbort(() => false);
                int iNewWidth = Convert.ToInt32(img.Width * Percent);
                int iNewHeight = Convert.ToInt32(img.Height * Percent);
                Image bmpThumb = img.GetThumbnailImage(iNewWidth, iNewHeight, abort, new IntPtr());
                bmpThumb.Save(targetFilePath, ImageFormat.Jpeg);
                bmpThumb.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
