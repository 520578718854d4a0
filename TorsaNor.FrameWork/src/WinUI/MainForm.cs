/*
 * Drives the main chat window, which has a navigation strip, a conversation, contact or
 * application list, a message pane with an input box, and a right-hand panel for a group's notice
 * and members or for a custom panel. Initialization attaches an IM client and subscribes to its
 * events. RefreshUI then loads the user's own profile and the contacts (friends plus joined
 * groups), and after the contacts the conversation list, whose names and faces are taken from the
 * matching contacts. Sent and received messages move their conversation to the top of the list and
 * are appended to a per-conversation message cache, which a selected conversation reads before it
 * asks the server. Dictionaries keyed by user or group id cache profiles, group details and member
 * lists, and logging out clears them. Initialization must run before the window is first shown,
 * because the Load handler reads the client's status.
 */
using Marmat.Forms;
using TorsaNor.FrameWork.WinUI;
using TorsaNor.Foundation;
using TorsaNor.FrameWork.Properties;
using TorsaNor.Foundation.UI;
using TorsaNor.Foundation.Group.Implementation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    internal partial class MainForm : SkinForm, IOverdue, IMainForm
    {

        /// <summary>
        /// Light grey used for the separator and border lines drawn by several paint handlers.
        /// </summary>
        private Color borderColor = Color.FromArgb(234, 234, 234);
        /// <summary>
        /// Font for the nickname drawn in place of a missing avatar in the member list.
        /// </summary>
        private readonly Font group_font = new Font("微软雅黑", 6F);
        private readonly Font overdue_font = new Font("宋体", 9F);
        /// <summary>
        /// Font for the user's nickname drawn in the navigation avatar (label3) when no face image
        /// is cached.
        /// </summary>
        private readonly Font label3_font = new Font("微软雅黑", 10F, FontStyle.Bold);
        /// <summary>
        /// Written through IOverdue.Overdue.
        /// </summary>
        internal bool IsOverdue = false;
        /// <summary>
        /// A single instance is reused for every selection change. The SelectConversation setter
        /// fills Conversation before it calls Configuration.OnConversationChange, and
        /// conversationUI1_SelectConversationChange then reads Panel to decide which side panel to
        /// show.
        /// </summary>
        private readonly ConversationChangeEventArgs args = new ConversationChangeEventArgs();

        private readonly Dictionary<string,Image> imageCache = new Dictionary<string, Image>();
        /// <summary>
        /// Messages per conversation object. An entry is created by the first successful history
        /// load or by the first message sent. A received message is only appended when an entry
        /// already exists. Logging out clears the dictionary.
        /// </summary>
        private readonly Dictionary<IConversation, List<IMsg>> cacheMsgCollection = new Dictionary<IConversation, List<IMsg>>();

        /// <summary>
        /// Profiles keyed by user id. It is filled from the friend list, the user's own profile,
        /// the C2C conversation lookups and the placeholders made by getUserProfile. RefreshUI and
        /// logout clear it.
        /// </summary>
        private readonly Dictionary<string, UserProfile> userInfoCache = new Dictionary<string, UserProfile>();
        /// <summary>
        /// Member lists keyed by group id. A list is loaded the first time its group is selected
        /// and replaced after members are added.
        /// </summary>
        private readonly Dictionary<string, List<GroupMemberInfo>> groupMemberInfoCache = new Dictionary<string, List<GroupMemberInfo>>();
        /// <summary>
        /// Group details keyed by group id. Its OwnerAccount decides whether the group settings
        /// icon (label7) is shown.
        /// </summary>
        private readonly Dictionary<string, IGroupDetailInfo> groupDetailInfoCache = new Dictionary<string, IGroupDetailInfo>();
        /// <summary>
        /// One hosted control per application. Controls are built on the first selection in
        /// listBox2 and are added to splitContainer1.Panel2.
        /// </summary>
        private Dictionary<ApplicationInfo,Control> customPanels  = new Dictionary<ApplicationInfo,Control>();

        /// <summary>
        /// Client set by Initialization. Every server request and every login status check goes
        /// through it.
        /// </summary>
        private IM im;
        /// <summary>
        /// Backing field for SelectConversation. It is kept apart from
        /// conversationUI1.SelectConversation and copied from it when the list selection changes.
        /// </summary>
        private Conversation selectConversation;

        public MainForm()
        {
            InitializeComponent();
            // Keeps a maximized window inside the primary screen's working area.
            this.MaximizedBounds = Screen.PrimaryScreen.WorkingArea;
        }

        /// <summary>
        /// Resets the view to the conversation list with an empty title and no contacts, matches
        /// the input controls to the current login status, and subscribes to the client's events.
        /// Each call adds the handlers again, so call it once per client.
        /// </summary>
        public void Initialization(IM im)
        {
            this.im = im;
            this.label1.Text = string.Empty;
            this.conversationUI1.Visible = true;
            this.contactControl1.Visible = false;
            this.contactControl1.ContactCollection.Clear();
            UpdateLoginStatus();

            im.OnMsgReceive += Im_onMsgReceive;
            im.KickedOffline += Im_KickedOffline;
            im.MsgSending += Im_MsgSending;
            im.LoggedOut += Im_LoggedOut;
            im.Logined += Im_Logined;
            this.searchTextBox1.TextChanged += SearchTextBox1_TextChanged;

            // The About item is added to the settings menu only when Project.Verify reports a free
            // user.
            if (Project.Verify() == UserTypeEnum.Free)
            {
                this.contextMenuStrip1.Items.Add(this.ToolStripMenuItem);
            }
        }

        /// <summary>
        /// Only the caches and the contacts are cleared. The conversation list, the open chat and
        /// the title stay as they are until the next refresh.
        /// </summary>
        private void Im_LoggedOut(object sender, EventArgs e)
        {
            this.userInfoCache.Clear();
            this.contactControl1.ContactCollection.Clear();
            this.groupMemberInfoCache.Clear();
            this.cacheMsgCollection.Clear();
            this.groupDetailInfoCache.Clear();
        }

        private void Im_Logined(object sender, EventArgs e)
        {
            // A successful login reloads profiles, contacts, conversations and application
            // entries.
            RefreshUI();
        }

        private void SearchTextBox1_TextChanged(object sender, EventArgs e)
        {
            // The contact list filters itself by the typed text as the user types.
            this.contactControl1.Filter = this.searchTextBox1.Text;
        }

        /// <summary>
        /// Only Logined enables the chat controls. Logging and every other status disable them and
        /// show the re-login link.
        /// </summary>
        private void UpdateLoginStatus()
        {
            bool login;
            switch (im.Status)
            {
                case LoginStatus.Logined:
                    login = true;
                    break;
                case LoginStatus.Logging:
                    login = false;
                    break;
                default:
                    login = false;
                    break;
            }
            // The tool strip, input box, send button, group settings icon and reload icon follow
            // the login state. The re-login link is shown whenever the user is not logged in.
            chatToolStrip1.Enabled = login;
            this.textBox1.Enabled = login;
            this.chatButton1.Enabled = login;
            this.label7.Enabled = login;
            linkLabel1.Visible = !login;
            this.label9.Enabled = login;
        }

        void IMainForm.Show()
        {
            // A minimized window is restored, a visible one is brought to the front, and a hidden
            // one is shown. FormClosing hides the window instead of closing it, so this is how the
            // window comes back.
            if (this.WindowState == FormWindowState.Minimized) this.WindowState = FormWindowState.Normal;
            else if (this.Visible) Activate();
            else { base.Show(); }
        }

        /// <summary>
        /// 当前选中会话
        /// </summary>
        public Conversation SelectConversation
        {
            get => selectConversation;
            set
            {
                // The update only runs when object.Equals reports a different conversation.
                // ConversationChange is raised first, then the shared args are filled and passed
                // to Configuration.OnConversationChange.
                if(!object.Equals(value, selectConversation))
                {
                    selectConversation = value;
                    ConversationChange?.Invoke(this,EventArgs.Empty);

                    args.Conversation = value;
                    Configuration.OnConversationChange(args);
                }
            }
        }

        /// <summary>
        /// Exposes the same conversation through the interface. Assigning through the interface has
        /// no effect.
        /// </summary>
        IConversation IMainForm.SelectConversation { get => this.SelectConversation;
            set
            {
            }
        }
        /// <summary>
        /// Raised by the SelectConversation setter before Configuration.OnConversationChange is
        /// notified.
        /// </summary>
        public event EventHandler ConversationChange;

       


         #region IOverdue 成员
        /// <summary>
        /// Write-only. It only records the value in IsOverdue.
        /// </summary>
        bool IOverdue.Overdue
        {
            set
            {
                IsOverdue = value;
            }
        }

        #endregion
        /// <summary>
        /// Builds the tool strip in display order: emoticons, screenshot, picture, file and
        /// history. The Name of each item must match a case in chatToolStrip1_ItemClick. If the
        /// client is already logged in, the UI is loaded here; otherwise Im_Logined does it later.
        /// </summary>
        private void ChatUIForm_Load(object sender, EventArgs e)
        {
            #region ToolStrip
            var item = new ChatToolStrip.Item();
            item.Name = "send_face";
            item.Caption =  "表情";
            item.Default = Resources.send_face;
            chatToolStrip1.items.Add(item);


            string root = System.Windows.Forms.Application.StartupPath;
            // The screenshot button exists only when capture.exe sits in the application's startup
            // folder. The click handler checks for the file again before it runs it.
            string fullName = Path.Combine(root,"capture.exe");
            if (File.Exists(fullName))
            {
                item = new ChatToolStrip.Item();
                item.Name = "jietu";
                item.Caption = "截图";
                item.Default = Resources.jietu;
                chatToolStrip1.items.Add(item);
            }

            item = new ChatToolStrip.Item();
            item.Name = "send_pic";
            item.Caption = "发送图片";
            item.Default = Resources.send_pic;
            chatToolStrip1.items.Add(item);

            item = new ChatToolStrip.Item();
            item.Name = "send_file";
            item.Caption = "发送文件";
            item.Default = Resources.send_file;
            chatToolStrip1.items.Add(item);


            // The history button needs a client that implements IMHistory and reports Enabled.
            var history = im as IMHistory;
            if (history != null && history.Enabled)
            {
                item = new ChatToolStrip.Item();
                item.Name = "history";
                item.Caption = "历史记录";
                item.Default = Resources.history_icon;
                chatToolStrip1.items.Add(item);
            }
            #endregion

            if (im.Status == LoginStatus.Logined)
            {
                RefreshUI();
            }
        }

        private void Get_UserProfile()
        {
            // Asks the server for the user's own profile. On code 0 the profile is cached, with
            // the nickname falling back to the user id. Its face image goes into label3.Tag, which
            // label3_Paint draws. If there is no face, the tag keeps its earlier value.
            im.GetUserProfile(im.UserID, (CommCallbackEventArgs<IUserProfile> args) =>
            {
                if (args.Code == 0)
                {
                    UserProfile userInfo = new UserProfile()
                    {
                        UserID = args.ReturenValue.UserID,
                        Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl)),
                        NickName = args.ReturenValue.UserID,
                        FaceUrl = args.ReturenValue.FaceUrl
                    };
                    if (!string.IsNullOrEmpty(args.ReturenValue.NickName)) userInfo.NickName = args.ReturenValue.NickName;
                    userInfoCache[args.ReturenValue.UserID] = userInfo;
                    Image image = userInfo.Face;
                    if (image != null)
                        this.label3.Tag = image;
                }
            });
        }

        private void Get_FriendProfileGroupList()
        {
            // Does nothing while logged out, so contacts and conversations stay unchanged until a
            // later refresh.
            if (im.Status != LoginStatus.Logined) return;

            // Contacts are replaced first and conversations loaded afterwards, because
            // Get_ConversationList takes names and faces from the contacts. Swapping the order
            // would leave every conversation to the slower per-conversation lookups.
            this.LoadContact((CommCallbackEventArgs<ContactItem[]> args) =>
            {
                if (args.Code == 0)
                {
                    this.contactControl1.ContactCollection.Clear();
                    this.contactControl1.ContactCollection.AddRange(args.ReturenValue);

                    Get_ConversationList();
                }
            });
        }

        /// <summary>
        /// Sends the friend list request and the joined group list request. Each success callback
        /// appends to the shared contactItems list and calls FriendshipComplete. The callback fires
        /// once both flags are set, whichever reply arrives first, and the order of friends and
        /// groups in the result follows the order of arrival. If either request returns a non-zero
        /// code, that flag stays false and the callback is never invoked.
        /// </summary>
        private void LoadContact(CommCallback<ContactItem[]> callback)
        {
            bool friendshipListloaded = false;
            bool groupListloaded = false;

            List<ContactItem> contactItems = new List<ContactItem>();

            {
                im.FriendshipGetFriendProfileList((CommCallbackEventArgs<IFriendProfile[]> args) =>
                {
                    if (args.Code == 0)
                    {
                        friendshipListloaded = true;
                        foreach (IFriendProfile friendProfile in args.ReturenValue)
                        {
                            // The name defaults to the user id and is replaced by the nickname
                            // when the profile has one.
                            ContactItem contactItem = new ContactItem()
                            {
                                Type = ContactsType.Friend,
                                Id = friendProfile.UserID,
                                Name = friendProfile.UserID,
                                Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(friendProfile.UserProfile?.FaceUrl))
                            };
                            if (!string.IsNullOrEmpty(friendProfile.UserProfile?.NickName)) contactItem.Name = friendProfile.UserProfile.NickName;

                            {//Cache
                                // Caching each friend lets getUserProfile answer for friends
                                // without a server request.
                                userInfoCache[friendProfile.UserID] = new UserProfile()
                                {
                                    UserID = friendProfile.UserID,
                                    NickName = contactItem.Name,
                                    FaceUrl = friendProfile.UserProfile?.FaceUrl,
                                    Face = contactItem.Face
                                };
                            }

                            contactItems.Add(contactItem);
                        }
                        FriendshipComplete();
                    }
                });
            }
            {
                im.GroupGetJoinedGroupList((CommCallbackEventArgs<IGroupBaseInfo[]> args) =>
                {
                    if (args.Code == 0)
                    {
                        groupListloaded = true;
                        foreach (IGroupBaseInfo groupProfile in args.ReturenValue)
                        {
                            // The group name falls back to the group id when it is empty.
                            ContactItem contactItem = new ContactItem()
                            {
                                Type = ContactsType.Group,
                                Id = groupProfile.Id,
                                Name = groupProfile.Id,
                                Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(groupProfile.FaceUrl))
                            };
                            if (!string.IsNullOrEmpty(groupProfile.Name)) contactItem.Name = groupProfile.Name;
                            

                            contactItems.Add(contactItem);
                        }
                        FriendshipComplete();
                    }
                });
            }

            void FriendshipComplete()
            {
                // The non-short-circuit & gives the same result as && here, since both operands
                // are plain flags.
                if (friendshipListloaded & groupListloaded)
                {
                    callback?.Invoke(new CommCallbackEventArgs<ContactItem[]>(0, "", contactItems.ToArray()));
                }
            }
        }

        private void Get_ConversationList()
        {
            // Converts every server conversation and keeps the original object in Tag. A
            // conversation found among the contacts takes its name and face from there. Any other
            // conversation is passed to getConversationInfo, which fills them in when its request
            // returns. The whole list is then replaced and repainted.
            im.GetConversation((CommCallbackEventArgs<IConversation[]> args) =>
            {
                if (args.Code == 0)
                {
                    List<Conversation> list = new List<Conversation>();
                    foreach (IConversation item in args.ReturenValue)
                    {
                        Conversation conversation = new Conversation()
                        {
                            Id = item.Id,
                            LastMsg = item.LastMsg,
                            Type = item.Type,
                            NickName = item.NickName,
                            UnReadNum = item.UnReadNum,
                            Tag = item
                        };
                        // Matching is by Id only, so a friend and a group that share an id would
                        // match the first contact found.
                        var contactItem = this.contactControl1.ContactCollection.FirstOrDefault(x => x.Id == item.Id);
                        if (contactItem == null) getConversationInfo(conversation);
                        else
                        {
                            conversation.NickName = contactItem.Name;
                            conversation.Face = contactItem.Face;
                        }

                        
                        list.Add(conversation);
                    }
                    this.conversationUI1.ConversationCollection.Clear();
                    this.conversationUI1.ConversationCollection.AddRange(list);
                    this.conversationUI1.Invalidate();
                }
            });
        }

        /// <summary>
        /// Runs when the client reports an outgoing message. The message is shown as Sending, its
        /// conversation is created if missing, shown in the chat if it is the open one, and moved
        /// to the top of the list. A callback is attached for the result, and the message is added
        /// to the conversation's cache.
        /// </summary>
        private void Im_MsgSending(object sender, MsgSendingEventArgs e)
        {
            IMsg msg = getMessageToMsg(e.Message);
            msg.Status = MessageStatus.Sending;

            var conversation = this.conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == msg.Source.ConvId);
            if (conversation == null)
            {
                conversation = new Conversation() { Id = msg.Source.ConvId, Type = msg.Source.ConvType };
                // A new conversation starts with only an id and a type. Its name and face arrive
                // later from getConversationInfo.
                getConversationInfo(conversation);

                this.conversationUI1.ConversationCollection.Add(conversation);
            }
            conversation.LastMsg = msg.Source;

            // The open conversation is matched by Id here, not by reference as in Im_onMsgReceive.
            if (this.conversationUI1.SelectConversation?.Id == msg.Source.ConvId)
                this.chatUI1.SendMsg(msg);

            // Removing and then inserting at index 0 moves the conversation to the top. For
            // example, [A, B, C] with a message for C becomes [C, A, B]. The list is then scrolled
            // back to the top.
            this.conversationUI1.ConversationCollection.Remove(conversation);
            this.conversationUI1.ConversationCollection.Insert(0, conversation);
            this.conversationUI1.VerticalScroll.Value = 0;
            this.conversationUI1.OnSizeChanged();

            // On code 0 the message becomes Success and its Source is replaced with the message
            // returned by the server. Otherwise it becomes Failure and keeps the error
            // description. chatUI1_RetrySendMsging resends the Source of a failed message.
            e.Callback = new CommCallback<IMessage>(args =>
            {
                if (args.Code == 0)
                {
                    msg.Status = MessageStatus.Success;
                    msg.Source = args.ReturenValue;
                }
                else
                {
                    msg.Status = MessageStatus.Failure;
                    msg.Error = args.Description;
                }
            });

            // Adds to an existing cache entry, or starts one holding just this message.
            if (cacheMsgCollection.ContainsKey(conversation))
                cacheMsgCollection[conversation].Add(msg);
            else
                cacheMsgCollection[conversation] = new List<IMsg>()
                {
                    msg
                };
        }
    
        /// <summary>
        /// Being kicked offline disables the input and shows the re-login link. The caches are left
        /// as they are.
        /// </summary>
        private void Im_KickedOffline(object sender, EventArgs e)
        {
            UpdateLoginStatus();
        }

        /// <summary>
        /// Fills in the name and face of a conversation asynchronously by its type. A C2C
        /// conversation uses the user profile, falls back to the user id for the name, and also
        /// caches the profile. A group uses the group info and falls back to the group id for the
        /// name. Any other type is left unchanged.
        /// </summary>
        private void getConversationInfo(Conversation conversation)
        {
            if (conversation.Type == ConversationType.C2C)
            {
                im.GetUserProfile(conversation.Id, (CommCallbackEventArgs<IUserProfile> args) =>
                {
                    // The C2C branch checks for a returned profile, while the group branch checks
                    // the result code.
                    if (args.ReturenValue != null)
                    {
                        conversation.Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl));
                        conversation.NickName = string.IsNullOrEmpty(args.ReturenValue.NickName) ? args.ReturenValue.UserID : args.ReturenValue.NickName;

                        this.userInfoCache[args.ReturenValue.UserID] = new UserProfile()
                        {
                            UserID = args.ReturenValue.UserID,
                            NickName = conversation.NickName,
                            FaceUrl = args.ReturenValue.FaceUrl,
                            Face = conversation.Face
                        };
                    }
                });
            }
            else if (conversation.Type == ConversationType.Group)
            {
                im.GroupGetGroupInfo(conversation.Id, (CommCallbackEventArgs<IGroupDetailInfo> args) =>
                {
                    if (args.Code == 0)
                    {
                        conversation.NickName = string.IsNullOrEmpty(args.ReturenValue.Name) ? args.ReturenValue.Id : args.ReturenValue.Name;
                        conversation.Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl));
                    }
                });
            }
        }
        /// <summary>
        /// Handles a batch of incoming messages in order, skipping null entries. Each message finds
        /// or creates its conversation, becomes that conversation's LastMsg, and moves the
        /// conversation to the top of the list.
        /// </summary>
        private void Im_onMsgReceive(IMessage[] message)
        {
            foreach (var item in message)
            {
                if(item == null)
                {
                    continue;
                }
                Conversation conversation = this.conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == item.ConvId);
                if (conversation == null)
                {
                    conversation = new Conversation()
                    {
                        Id = item.ConvId,
                        Type = item.ConvType
                    };
                    getConversationInfo(conversation);
                    this.conversationUI1.ConversationCollection.Add(conversation);
                }
                var msg = getMessageToMsg(item);
                msg.Status = MessageStatus.Success;
                conversation.LastMsg = msg.Source;

                this.conversationUI1.ConversationCollection.Remove(conversation);
                this.conversationUI1.ConversationCollection.Insert(0, conversation);

                // A reference comparison with the conversation shown in the list control.
                if (conversation == this.conversationUI1.SelectConversation)
                {
                    chatUI1.ReceiveMsg(msg);
                    // A message in the open conversation still counts as unread while this window
                    // is not the active form. ChatUIForm_Activated clears that count when the
                    // window is activated.
                    if (this != Form.ActiveForm) conversation.UnReadNum++;
                }
                else conversation.UnReadNum++;

                // Only an existing cache entry is extended. Without one, the next selection of the
                // conversation fetches its messages from the server.
                if (this.cacheMsgCollection.ContainsKey(conversation))
                    this.cacheMsgCollection[conversation].Add(msg);

                // Called after the reorder and the unread count change.
                this.conversationUI1.OnSizeChanged();
            }
        }

        private void label1_Paint(object sender, PaintEventArgs e)
        {
            Control control = sender as Control;
            if (control != null)
            {
                using (Pen pen = new Pen(Color.FromArgb(234, 234, 234)))
                {
                    // Draws a one-pixel line along the bottom edge of the title label.
                    e.Graphics.DrawLine(pen, 0, control.Height - 1, control.Width, control.Height - 1);
                }
            }
        }

        private void chatButton1_Click(object sender, EventArgs e)
        {
            SendMsg();
        }

        private void msgReportReaded(Conversation conversation)
        {
            // Unread counts are only cleared and reported while logged in, so a conversation
            // opened offline keeps its count.
            if (im.Status == LoginStatus.Logined && conversation.UnReadNum > 0)
            {
                conversation.UnReadNum = 0;
                im.MsgReportReaded(conversation.Id, conversation.Type);
            }
        }

        /// <summary>
        /// Switches the chat pane to the conversation selected in the list. It saves the outgoing
        /// draft, changes the selection, restores the incoming draft and marks the conversation
        /// read. It then sets up the right-hand panel, loads the messages, and for groups loads the
        /// notice and the members.
        /// </summary>
        private void conversationUI1_SelectConversationChange(object sender, EventArgs e)
        {
            this.label2.Text = string.Empty;
            this.listBox1.Items.Clear();
            this.label1.Visible = true;
            this.splitContainer3.Visible = true;

            // The draft is stored under the previous conversation, because SelectConversation is
            // only reassigned on the next line. Swapping the two steps would file the text under
            // the new conversation. Whitespace-only text is not stored.
            string text = textBox1.Text;
            if (this.SelectConversation != null && !string.IsNullOrEmpty(text.Trim()))
                this.conversationUI1.SetDraft(this.SelectConversation, text);

            // The assignment runs ConversationChange and Configuration.OnConversationChange, which
            // can set the args.Panel read below.
            Conversation conversation = this.SelectConversation = this.conversationUI1.SelectConversation;
            this.textBox1.Text = this.conversationUI1.GetDraft(conversation);
            // Places the caret after the restored draft.
            this.textBox1.Select(this.textBox1.TextLength, 0);

            // The draft is cleared once it has been moved into the input box, so it is not
            // restored twice.
            this.conversationUI1.ClearDraft(conversation);
            msgReportReaded(conversation);

            if (conversation.Type ==ConversationType.Group)
                HideOrShowGroupUser(true);
            else
            {
                this.panel3.Visible = false;

                // With no custom panel supplied, the right-hand area collapses to width 0.
                if (args.Panel == null)
                {
                    this.CustomForm.Controls.Clear();
                    this.CustomForm.Visible = false;
                    this.panel6.Width = 0;
                }
                else
                {
                    // A Form must stop being a top-level window before it can be hosted inside a
                    // panel.
                    if (args.Panel is Form form)
                    {
                        form.FormBorderStyle = FormBorderStyle.None;
                        form.TopLevel = false;
                    }
                    args.Panel.Dock = DockStyle.Fill;
                    this.CustomForm.Controls.Add(args.Panel);


                    // Removes every other control, so only the panel for this conversation remains
                    // in CustomForm.
                    var rmControls = CustomForm.Controls.OfType<Control>().Where(x => x != args.Panel).ToArray();
                    foreach (var item in rmControls)
                    {
                        CustomForm.Controls.Remove(item);
                    }

                    args.Panel.Visible = true;
                    this.panel6.Width = 250;
                    this.CustomForm.Visible = true;
                }
            }

            this.label1.Text = conversation.NickName;

            
            // Loading is bracketed by BeginLoad and EndLoad, and each branch below reaches
            // EndLoad. The cache and offline branches call it directly, and the server branch
            // calls it in its callback whatever the result code.
            this.chatUI1.ConversationType = conversation.Type;
            chatUI1.BeginLoad();
            chatUI1.Clear();
            chatUI1.ShowMoreNews = true;
            this.textBox1.Focus();
            // A cached conversation is shown without any server request. This includes messages
            // sent or received since it was first loaded.
            if (cacheMsgCollection.ContainsKey(conversation))
            {
                chatUI1.MsgCollection.AddRange(cacheMsgCollection[conversation]);
                chatUI1.EndLoad();
                chatUI1.ScrollToEnd();
            }
            else if (im.Status == LoginStatus.Logined)
            {
                // Server messages that convert to null are skipped. The rest are marked Success,
                // and the last one becomes LastMsg.
                im.GetConversationMessage(conversation.Id, conversation.Type, (CommCallbackEventArgs<IMessage[]> args) =>
                {
                    if (args.Code == 0)
                    {
                        List<IMsg> chatUIItems = new List<IMsg>();
                        foreach (IMessage message in args.ReturenValue)
                        {
                            IMsg chatUIItem = getMessageToMsg(message);
                            if (chatUIItem == null) continue;
                            chatUIItem.Status = MessageStatus.Success;
                            chatUIItems.Add(chatUIItem);
                        }
                        conversation.LastMsg = chatUIItems.LastOrDefault()?.Source;
                        chatUI1.MsgCollection.AddRange(chatUIItems);
                        chatUI1.ScrollToEnd();
                        // This list becomes the cache entry, so later sends, receives and
                        // older-history loads extend it.
                        cacheMsgCollection[conversation] = chatUIItems;
                    }
                    chatUI1.EndLoad();
                });
            }
            else chatUI1.EndLoad();


            // Keeps the send button 8 px from the right edge of its panel. For example, a 560 px
            // panel and a 75 px button give Left = 477.
            this.chatButton1.Left = this.panel1.Width - this.chatButton1.Width - 8;



            if (conversation.Type == ConversationType.Group)
            {
                // Shows the cached notice and re-evaluates the settings icon. The owner is only
                // known once the group details exist, so this runs again after a fetch.
                void get_groupDetailInfo()
                {
                    this.label2.Text = groupDetailInfoCache[conversation.Id].Notification;
                    UpdateGroupAdmin();
                }

                if (groupDetailInfoCache.ContainsKey(conversation.Id))
                {
                    get_groupDetailInfo();
                }
                else if (im.Status == LoginStatus.Logined)
                {
                    // On code 0 the details are cached with a placeholder notice when the group
                    // has none, then displayed.
                    im.GroupGetGroupInfo(conversation.Id, (CommCallbackEventArgs<IGroupDetailInfo> args) =>
                    {
                        if (args.Code == 0)
                        {
                            var groupDetailInfo = new GroupDetailInfo()
                            {
                                Id = args.ReturenValue.Id,
                                Name = args.ReturenValue.Name,
                                FaceUrl = args.ReturenValue.FaceUrl,
                                OwnerAccount = args.ReturenValue.OwnerAccount,
                                Notification = !string.IsNullOrEmpty(args.ReturenValue.Notification) ? args.ReturenValue.Notification : "暂无群公告!"
                            };
                            groupDetailInfoCache[conversation.Id] = groupDetailInfo;
                            get_groupDetailInfo();
                        }
                    });
                }

                // Refills the member list from the cached list for this group.
                void get_Member()
                {
                    this.listBox1.Items.Clear();
                    foreach (GroupMemberInfo groupMemberInfo in groupMemberInfoCache[conversation.Id])
                    {
                        this.listBox1.DisplayMember = "UserID";
                        this.listBox1.Items.Add(groupMemberInfo);
                    }
                    listBox1.Invalidate();
                }


                if (groupMemberInfoCache.ContainsKey(conversation.Id))
                {
                    get_Member();
                }
                else if (im.Status == LoginStatus.Logined)
                {
                    // The new list is stored in the cache before it is filled. Each member's
                    // UserInfo comes from getUserProfile, which can return a placeholder whose
                    // face and nickname arrive later.
                    im.GroupGetMemberInfoList(conversation.Id, (CommCallbackEventArgs<IGroupMemberInfo[]> args) =>
                    {
                        if (args.Code == 0)
                        {
                            List<GroupMemberInfo> groupMemberInfos = new List<GroupMemberInfo>();
                            this.groupMemberInfoCache[conversation.Id] = groupMemberInfos;
                            foreach (IGroupMemberInfo groupMemberInfo in args.ReturenValue)
                            {

                                GroupMemberInfo member = new GroupMemberInfo()
                                {
                                    JoinTime = groupMemberInfo.JoinTime,
                                    UserID = groupMemberInfo.UserID,
                                    MemberRole = groupMemberInfo.MemberRole,
                                    UserInfo = getUserProfile(groupMemberInfo.UserID)
                                };

                                groupMemberInfos.Add(member);
                            }

                            get_Member();

                        }
                    });
                }
            }

            
            // Runs for every conversation. Without cached details for the id, as with a C2C
            // conversation, the settings icon is hidden.
            UpdateGroupAdmin();

            void UpdateGroupAdmin()
            {
                // Pins the settings icon 6 px from the right edge of the message area.
                this.label7.Location = new Point(this.splitContainer1.Panel2.Width - this.label7.Width - 6, this.label7.Location.Y);
                if (groupDetailInfoCache.ContainsKey(conversation.Id))
                {
                    string ownerAccount = groupDetailInfoCache[conversation.Id]?.OwnerAccount;
                    // Only the group owner sees the settings icon.
                    this.label7.Visible = im.UserID == ownerAccount;
                }
                else this.label7.Visible = false;
            }
        }

        /// <summary>
        /// Delegates conversion to GlobalData. The history loaders skip null results.
        /// </summary>
        IMsg getMessageToMsg(IMessage message)
        {
            return GlobalData.GetMessageToMsg(message);
        }


        /// <summary>
        /// Draws a line along the top edge. It is wired to both the tool strip and
        /// splitContainer1.Panel1.
        /// </summary>
        private void chatToolStrip1_Paint(object sender, PaintEventArgs e)
        {
            Control control = sender as Control;
            if (control != null)
            {
                using (Pen pen = new Pen(this.borderColor))
                {
                    e.Graphics.DrawLine(pen, 0, 0, control.Width, 0);
                }
            }
        }

        /// <summary>
        /// Needs a selected conversation and non-blank text. The box is cleared before sending, and
        /// the text is sent untrimmed. This method does not touch the chat view itself.
        /// </summary>
        private void SendMsg()
        {
            if (conversationUI1.SelectConversation == null) return;

            string message = textBox1.Text;

            if (string.IsNullOrEmpty(message.Trim())) return;

            textBox1.Text = null;

            Conversation conversation = conversationUI1.SelectConversation;
            im.SendMsg(conversation.Id, conversation.Type, message);
        }

        /// <summary>
        /// With no conversation selected, every typed character is swallowed. Enter without
        /// modifiers sends the text and suppresses the newline. With a modifier held, the key goes
        /// to the text box.
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            Conversation conversation = conversationUI1.SelectConversation;
            if (conversation == null) e.Handled = true;
            else if (Control.ModifierKeys == Keys.None && e.KeyChar == '\r')
            {
                
                SendMsg();
                e.Handled = true;
            }
        }

        /// <summary>
        /// While the input box is empty, Up and Down move the selection to the previous or next
        /// conversation and stop at either end. For example, with [A, B, C] and B selected, Down
        /// selects C, and Down again does nothing.
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (this.textBox1.Text == "")
            {
                Conversation conversation = conversationUI1.SelectConversation;
                if (conversation != null)
                {
                    if (e.KeyData == Keys.Down)
                    {
                        if (conversation != conversationUI1.ConversationCollection[conversationUI1.ConversationCollection.Count-1])
                        {
                            // FindIndex locates the current conversation by reference before
                            // stepping by one.
                            conversationUI1.SelectConversation = conversationUI1.ConversationCollection[conversationUI1.ConversationCollection.ToList().FindIndex(x=>x == conversation) + 1];
                        }
                        
                       
                    }
                    else if (e.KeyData == Keys.Up)
                    {
                        if (conversation != conversationUI1.ConversationCollection[0])
                            conversationUI1.SelectConversation = conversationUI1.ConversationCollection[conversationUI1.ConversationCollection.ToList().FindIndex(x => x == conversation) - 1];
                    }
                    
                }
            }
            
        }

        /// <summary>
        /// Dispatches on the item names given in ChatUIForm_Load. Nothing happens without a
        /// selected conversation.
        /// </summary>
        private void chatToolStrip1_ItemClick(object sender, ChatToolStripItemEventArgs e)
        {
            Conversation conversation = conversationUI1.SelectConversation;
            if (conversation == null) return;
            switch (e.Item.Name)
            {
                case "send_face":
                    // The emoticon window opens above the tool strip: Y moves up 163 px and then
                    // 29 px more, 192 px in all.
                    Point point = chatToolStrip1.PointToScreen(chatToolStrip1.Location);
                    point.Y -= 163;
                    ChatEmoticonForm emoticonForm = new ChatEmoticonForm(point.X, point.Y - 29);
                    // Each chosen emoticon sends its Index to the conversation that was selected
                    // when the window opened.
                    emoticonForm.GetEmoticon += (x) => im.SendFaceMsg(conversation.Id, conversation.Type, x.Index);
                    emoticonForm.Show();
                    break;
                case "send_pic":
                    OpenFileDialog openFileDialog = new OpenFileDialog()
                    {
                        Multiselect = true,
                        Filter = "图像文件|*.bmp;*.jpg;*.jpeg;*.gif;*.png"
                    };
                    // Every chosen image goes through SendPic, which rejects empty files.
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        foreach (string fileName in openFileDialog.FileNames)
                            SendPic(fileName);
                    }
                    break;
                case "send_file":
                    OpenFileDialog openFileDialog2 = new OpenFileDialog()
                    {
                        Multiselect = true,
                        Filter = "文件|*.*"
                    };
                    if (openFileDialog2.ShowDialog() == DialogResult.OK)
                    {
                        foreach (string fileName in openFileDialog2.FileNames)
                        {
                            FileInfo fileInfo = new FileInfo(fileName);
                            // Empty files are rejected one by one with a warning. The others are
                            // still sent.
                            if (fileInfo.Length == 0)
                            {
                                MessageBox.Show("不支持0kb大小的文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else im.SendFile(conversation.Id, conversation.Type, fileName);
                        }
                    }
                    break;
                case "jietu":
                    {
                        string root = System.Windows.Forms.Application.StartupPath;
                        string fullName = Path.Combine(root, "capture.exe");
                        if (File.Exists(fullName))
                        {
                            // An image already on the clipboard is remembered and cleared, so an
                            // image found afterwards must come from the capture tool. If the tool
                            // leaves none, the old image is put back.
                            Image old = Clipboard.GetImage();
                            if (old != null) Clipboard.Clear();

                            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                            {
                                process.StartInfo.FileName = fullName;
                                process.EnableRaisingEvents = true;
                                process.Start();
                                // Blocks the UI thread until the capture tool exits.
                                process.WaitForExit();
                            }

                            Image image = Clipboard.GetImage();
                            if (image == null) {
                                if (old != null) Clipboard.SetImage(old);
                            }
                            else
                            {
                                SendImageForm form = new SendImageForm(image);
                                if(form.ShowDialog()==DialogResult.OK)
                                {
                                    // The confirmed screenshot is written to a new file under a
                                    // unique name in the temp folder and sent as a picture.
                                    fullName = Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString() + ".png");
                                    image.Save(fullName);
                                    im.SendPic(conversation.Id, conversation.Type, fullName);
                                }
                            }
                        }
                    }
                    break;
                case "history":
                    {
                        // Opens a non-modal history window for the selected conversation.
                        HistoryForm form = new HistoryForm(conversationUI1.SelectConversation);
                        form.Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends to the conversation selected now and warns instead of sending an empty file.
        /// </summary>
        private void SendPic(string fileName)
        {
            Conversation conversation = conversationUI1.SelectConversation;

            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Length == 0)
            {
                MessageBox.Show("不支持0kb大小的图片", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
                im.SendPic(conversation.Id, conversation.Type, fileName);
        }
        /// <summary>
        /// Used for dropped files. Empty files get a warning instead of being sent.
        /// </summary>
        private void SendFile(string fileName)
        {
            Conversation conversation = conversationUI1.SelectConversation;

            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Length == 0)
            {
                MessageBox.Show("不支持0kb大小的文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
                im.SendFile(conversation.Id, conversation.Type, fileName);
        }

        /// <summary>
        /// Switches the left area between the three views named message, contacts and work.
        /// </summary>
        private void pageControl1_ItemClick(object sender, PageControlItemEventArgs e)
        {
            switch (e.Item.Name)
            {
                case "message":
                    this.splitContainer1.Visible = true;
                    this.panel4.Visible = false;
                    this.conversationUI1.Visible = true;
                    this.contactControl1.Visible = false;
                    // The chat pane only comes back when a conversation was already selected.
                    if (selectConversation != null)
                    {
                        this.label1.Visible = true;
                        this.splitContainer3.Visible = true;
                       
                        // The group settings menu is shown only to the owner, as in UpdateGroupAdmin.
                        this.label7.Visible = groupDetailInfoCache.ContainsKey(selectConversation.Id) && im.UserID == groupDetailInfoCache[selectConversation.Id]?.OwnerAccount;
                        // panel3 is set visible here. The calls below keep it for groups and swap
                        // it for the custom panel otherwise.
                        panel3.Visible = true;
                        if (selectConversation.Type == ConversationType.Group)
                        {
                            HideOrShowGroupUser(true);
                        }
                        else
                        {
                            HideOrShowCustomPanel(true);
                        }
                    }
                    // Application panels share splitContainer1.Panel2 with the chat, so they are
                    // hidden whenever the chat or contact view is shown.
                    HideCustomPanel();
                    break;
                case "contacts":
                    this.splitContainer1.Visible = true;
                    this.panel4.Visible = true;
                    this.conversationUI1.Visible = false;
                    this.contactControl1.Visible = true; 
                    HideCustomPanel();
                    break;
                // Shows the application list, hides the right-hand panel and the chat, and
                // re-shows the panel of the application that was last selected.
                case "work":
                    this.splitContainer1.Visible = true;
                    this.panel4.Visible = false;
                    this.conversationUI1.Visible = false;
                    this.contactControl1.Visible = false;
                    this.listBox2.Visible = true;
                    panel6.Visible = false;
                    if(listBox2.SelectedItem != null)
                    {
                        ApplicationInfo applicationInfo = listBox2.SelectedItem as ApplicationInfo;
                        // The lookup relies on listBox2_SelectedIndexChanged having built the
                        // panels when the item was selected.
                        if (applicationInfo != null) customPanels[applicationInfo].Visible = true; 
                    }

                    HideChatPanel();
                    break;
              
            }
        }

       
        /// <summary>
        /// Loads older history while logged in. The first message in Success status in the chat is
        /// the anchor, and 20 earlier messages are requested before it. With no such message, a
        /// plain fetch is made instead.
        /// </summary>
        private void chatUI1_LoadMoreNews(object sender, EventArgs e)
        {
            if (im.Status != LoginStatus.Logined) return;

            IConversation conversation = this.conversationUI1.SelectConversation;
            // A refresh that rebuilt the conversation list leaves nothing selected.
            if (conversation == null) return;
            IMsg msg = chatUI1.MsgCollection.FirstOrDefault(x => x.Status == MessageStatus.Success);
            if (msg == null)
            {
                im.GetConversationMessage(conversation.Id, conversation.Type, getConversationMessage);
            }
            else
            {
                im.GetConversationMessage(conversation.Id, conversation.Type, msg.Source, 20, getConversationMessage);
            }


            // Null conversions are dropped, and these messages keep their existing status.
            void getConversationMessage(CommCallbackEventArgs<IMessage[]> args)
            {
                if (args.Code == 0)
                {
                    List<IMsg> chatUIItems = new List<IMsg>();
                    foreach (IMessage message in args.ReturenValue)
                    {
                        IMsg chatUIItem = getMessageToMsg(message);
                        if (chatUIItem != null) chatUIItems.Add(chatUIItem);
                    }

                    // Older messages go in front of the cache. Without an entry (the first load
                    // failed), the next selection fetches the messages from the server instead.
                    if (this.cacheMsgCollection.ContainsKey(conversation))
                        this.cacheMsgCollection[conversation].InsertRange(0, chatUIItems);

                    // The user may have switched conversations before the reply arrived, in which
                    // case only the cache is extended. An empty page turns off the load-more
                    // prompt.
                    if (this.conversationUI1.SelectConversation == conversation)
                    {
                        if (chatUIItems.Count == 0)
                        {
                            this.chatUI1.ShowMoreNews = false;
                        }
                        this.chatUI1.Append(chatUIItems);
                    }
                }
            }
        }
        /// <summary>
        /// Friends open C2C conversations and groups open group conversations. Any other contact
        /// type is ignored.
        /// </summary>
        private void contactControl1_ItemClick(object sender, ContactItemEventArgs e)
        {
            ConversationType conversationType;
            switch (e.Item.Type)
            {
                case ContactsType.Friend:
                    conversationType = ConversationType.C2C;
                    break;
                case ContactsType.Group:
                    conversationType = ConversationType.Group;
                    break;
                default:
                    return;
            }

            creationConversation(e.Item.Id, conversationType, e.Item.Name, e.Item.Face);
        }


        /// <summary>
        /// 创建新的会话
        /// </summary>
        /// <param name="id"></param>
        /// <param name="conversationType"></param>
        /// <param name="nickName"></param>
        private void creationConversation(string id, ConversationType conversationType, string nickName,Image face)
        {
            // An existing conversation with the id is moved to the top and selected. Otherwise a
            // new one is built from the given name and face, inserted at the top and selected.
            // Either way the view switches to the conversation list, scrolls to the top, and marks
            // the first navigation item as selected.
            if (this.conversationUI1.ConversationCollection.ToList().Exists(x => x.Id == id))
            {
                Conversation conversation = this.conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == id);
                this.conversationUI1.ConversationCollection.Remove(conversation);
                this.conversationUI1.ConversationCollection.Insert(0, conversation);
                this.conversationUI1.SelectConversation = conversation;
            }
            else
            {
                Conversation conversation = new Conversation()
                {
                    Id = id,
                    NickName = nickName,
                    Owner = id,
                    Face = face,
                    Type = conversationType
                };
                this.conversationUI1.ConversationCollection.Insert(0, conversation);
                this.conversationUI1.SelectConversation = conversation;
            }
            this.conversationUI1.VerticalScroll.Value = 0;
            this.conversationUI1.Visible = true;
            this.contactControl1.Visible = false;
            this.panel4.Visible = false;
            this.pageControl1.SelectItem = this.pageControl1.items[0];
            this.pageControl1.Invalidate();
        }

        private void pageControl1_SettingItemClick(object sender, EventArgs e)
        {
            // Opens the settings menu to the right of the navigation strip, 20 px above its
            // bottom. For example, a 532 px strip and a 46 px menu place it at Y = 466.
            contextMenuStrip1.Show(pageControl1, this.pageControl1.Width, this.pageControl1.Height - this.contextMenuStrip1.Height - 20);
        }

        /// <summary>
        /// Returns the cached profile, or caches a placeholder whose nickname is the user id and
        /// returns it at once. When the server answers, the face, face url and any non-empty
        /// nickname are written into that same object. A repaint therefore shows the update, and
        /// repeated calls for the id make only one request.
        /// </summary>
        internal UserProfile getUserProfile(string userId)
        {
            if (!userInfoCache.ContainsKey(userId) || userInfoCache[userId] == null)
            {
                UserProfile userInfo = new UserProfile()
                {
                    UserID = userId,
                    NickName = userId
                };
                userInfoCache[userId] = userInfo;


                im.GetUserProfile(userId, (CommCallbackEventArgs<IUserProfile> args) =>
                {
                    if (args.ReturenValue != null)
                    {
                        userInfo.FaceUrl = args.ReturenValue.FaceUrl;
                        userInfo.Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl));
                        if(!string.IsNullOrEmpty( args.ReturenValue.NickName))
                            userInfo.NickName = args.ReturenValue.NickName;
                    }
                });
            }
            return userInfoCache[userId];
        }

       

        /// <summary>
        /// Paints the skinned background in vertical bands from left to right: a gradient behind
        /// the navigation strip plus 8 px, the conversation list colour for the list width, and the
        /// chat background for the rest. It also draws a short vertical line at the left edge of
        /// the member panel.
        /// </summary>
        private void ChatUIForm_DrawSkinForm(object sender, PaintEventArgs e)
        {
            int x = 0;
            Control control;
            {//工具区域
                control = this.panel2;
                Rectangle rect = new Rectangle(0, e.ClipRectangle.Y, control.Width + 8, e.ClipRectangle.Height);
                // An angle of 90 makes the gradient run from top to bottom.
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.FromArgb(83,96,128), Color.FromArgb(46, 55, 78), 90))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
                x += control.Width + 8;
            }

            {//对话列表区域
                control = this.conversationUI1;
                using (Brush brush = new SolidBrush(control.BackColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(x, e.ClipRectangle.Y, control.Width, e.ClipRectangle.Height));
                }
                x += control.Width;
            }
            {//消息区域
                control = this.chatUI1;
                using (Brush brush = new SolidBrush(control.BackColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(x, e.ClipRectangle.Y, e.ClipRectangle.Width - x, e.ClipRectangle.Height));
                }
            }


            {//用户列表区域
                control = this.panel3;
                using (Pen pen = new Pen(this.borderColor))
                {
                    // A line from 8 px above the bottom to the bottom, at x = Width − panel3.Width
                    // − 8.
                    e.Graphics.DrawLine(pen,this.Width-control.Width-8,this.Height-8, this.Width - control.Width - 8,this.Height);
                }
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            
            // Logs in again with the same user id. Once the call returns, the link text shows the
            // attempt with no link area. The callback restores the re-login text on success, or
            // shows the failure text and notifies Host.LoginFall on failure.
            im.Login(im.UserID, (CommCallbackEventArgs args) =>
            {
                if (args.Code == 0)
                {
                    UpdateLoginStatus();
                    // Contacts and conversations are only reloaded when the conversation list is
                    // empty.
                    if(this.conversationUI1.ConversationCollection.Count == 0)
                    {
                        //reset
                        Get_FriendProfileGroupList();
                    }
                    
                    this.linkLabel1.Text = "当前账号已退出,请尝试重新登录";
                    // The LinkArea marks which characters of the text are clickable.
                    this.linkLabel1.LinkArea = new LinkArea(11, 14);
                }
                else
                {
                    this.linkLabel1.Text = "登录失败,请尝试重新登录";
                    this.linkLabel1.LinkArea = new LinkArea(8, 11);
                    Host.LoginFall?.Invoke(im, new CommCallbackFallEventArgs(args.Code, args.Description));
                }
            });
            this.linkLabel1.Text = "正在尝试重新登录";
            this.linkLabel1.LinkArea = new LinkArea();
        }

        /// <summary>
        /// Draws the user's avatar as a white circle with the face image, clipped to an ellipse and
        /// inset 2 px. Without a face image, the nickname is drawn instead.
        /// </summary>
        private void label3_Paint(object sender, PaintEventArgs e)
        {
            Control control = sender as Control;
            // Subtracts padding on each side. With the 42×42 label and padding (0, 0, 1, 1), the
            // circle is 41×41 and the inner image 37×37 at (2, 2).
            Rectangle rect = new Rectangle(control.Padding.Left, control.Padding.Top, control.Width - control.Padding.Right - control.Padding.Left, control.Height - control.Padding.Bottom - control.Padding.Top);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;// 高质量，低速度 
            using (Brush brush = new SolidBrush(Color.White))
            {
                e.Graphics.FillEllipse(brush, rect);
            }
            rect = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);
            Image image = control.Tag as Image;
            if (image != null)
            {
                using (Image ellipse = ColorHelper.CutEllipse(image, new Rectangle(0, 0, image.Width, image.Height), image.Size))
                {
                    e.Graphics.DrawImage(ellipse, rect, new Rectangle(0, 0, ellipse.Width, ellipse.Height), GraphicsUnit.Pixel);
                }
            }
            else
            {
                ColorHelper.DrawNickName(e.Graphics, rect, this.getUserProfile(this.im.UserID).NickName, rect.Size, label3_font);
            }
        }

        private void label2_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(this.borderColor))
            {
                e.Graphics.DrawLine(pen, 0, label2.Height - 1, label2.Width, label2.Height - 1);
            }
        }

        /// <summary>
        /// Draws one member row: the background, then a 20 px round avatar or nickname placeholder
        /// 8 px from the left, the nickname, and a role badge at the right.
        /// </summary>
        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            GroupMemberInfo groupMemberInfo = listBox1.Items[e.Index] as GroupMemberInfo;

            string nickname = groupMemberInfo.UserInfo.NickName;
            Color color = Color.Gray;
            Image image = groupMemberInfo.UserInfo.Face;
            Rectangle rect = new Rectangle(0, 0, 20, 20);
            // Centers the avatar vertically. With ItemHeight 30 it sits 5 px below the row top.
            Point point = new Point(e.Bounds.X + 8, e.Bounds.Y + (e.Bounds.Height - rect.Height) / 2);
            
            if (e.State.HasFlag(DrawItemState.Selected))
            {
                using (Brush selectBrush = new SolidBrush(Color.FromArgb(230, 230, 230)))
                {
                    e.Graphics.FillRectangle(selectBrush, e.Bounds);
                }

            }
            else
            {
                using (Brush backBrush = new SolidBrush(listBox1.BackColor))
                {
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                }
            }
            

            if (image == null)
            {
                rect = new Rectangle(point.X, point.Y, rect.Width - 1, rect.Height - 1);
                ColorHelper.DrawNickName(e.Graphics, rect, nickname, rect.Size,group_font);
            }
            else
            {
                // The texture brush is moved to the avatar spot and scaled to map the whole image
                // onto the 20 px square. For example, a 100×100 image is scaled by 0.2 before the
                // ellipse is filled.
                using (TextureBrush brush = new TextureBrush(image, System.Drawing.Drawing2D.WrapMode.TileFlipXY, new Rectangle(0, 0, image.Width, image.Height)))
                {
                    brush.TranslateTransform(point.X, point.Y);
                    brush.ScaleTransform((float)rect.Width / image.Width, (float)rect.Height / image.Height);
                    rect = new Rectangle(point.X, point.Y, rect.Width - 1, rect.Height - 1);
                    e.Graphics.FillEllipse(brush, rect);
                }
            }
            // The text starts after the avatar. With the 19 px rectangle, that is 35 px from the
            // row's left edge.
            TextRenderer.DrawText(e.Graphics, nickname, e.Font, new Rectangle(e.Bounds.X + rect.Width + 16, e.Bounds.Y, e.Bounds.Width - rect.Width-16, e.Bounds.Height), color, TextFormatFlags.VerticalCenter);
            // The manager badge sits 24 px from the right edge and the admin badge 32 px from it.
            // Other roles get no badge.
            if (groupMemberInfo.MemberRole == GroupMemberRole.GroupManager)
                e.Graphics.DrawImage(Resources.group_super, new Rectangle(e.Bounds.Right - 16 - 8, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16), new Rectangle(0, 0, 16, 16), GraphicsUnit.Pixel);
            else if (groupMemberInfo.MemberRole == GroupMemberRole.Admin)
            {
                Rectangle badgeRect = new Rectangle(e.Bounds.Right - 16 - 8 - 8, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16);
                e.Graphics.DrawImage(Resources.group_admin, badgeRect, new Rectangle(0, 0, 16, 16), GraphicsUnit.Pixel);
            }

        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(borderColor))
            {
                // Starting at y = −1 with one extra pixel of height pushes the top edge out of
                // view, leaving the sides and bottom.
                e.Graphics.DrawRectangle(pen, new Rectangle(0, -1, panel3.Width, panel3.Height+1));
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            listBox1.Invalidate();
        }

        /// <summary>
        /// Double-clicking a member other than the user opens a C2C conversation with that member.
        /// </summary>
        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            GroupMemberInfo member = listBox1.SelectedItem as GroupMemberInfo;
            if (member != null && member.UserID != im.UserID)
            {
                creationConversation(member.UserID, ConversationType.C2C, member.UserInfo.NickName, member.UserInfo.Face);
            }

        }

        /// <summary>
        /// Removes the failed message from the chat and from the cache, then resends its Source.
        /// </summary>
        private void chatUI1_RetrySendMsging(object sender, ChatUIItemEventArgs e)
        {
            var conversation = this.conversationUI1.SelectConversation;
            chatUI1.MsgCollection.Remove(e.Msg);
            // A refresh that rebuilt the conversation list leaves nothing selected.
            if (conversation != null && cacheMsgCollection.ContainsKey(conversation))
                cacheMsgCollection[conversation].Remove(e.Msg);

            this.im.Send(e.Msg.Source);
        }

        private void label3_Click(object sender, EventArgs e)
        {
            if (im.Status != LoginStatus.Logined) return;

            UserProfile userProfile = getUserProfile(im.UserID);

            // The refresh callback repaints the navigation avatar after the account settings
            // change.
            ChatAccountSetForm.ShowForm(userProfile, im, () =>
            {
                label3.Invalidate();
            });
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (im.Status != LoginStatus.Logined) return;
            GroupAddForm groupAddForm = new GroupAddForm();
            // On OK a group is created from the entered id, name and notice. On success its
            // conversation is opened and a group contact is added, with the name falling back to
            // the id.
            if (groupAddForm.ShowForm(out string id, out string name, out string notification) == DialogResult.OK)
            {
                im.GroupCreate(id, name, notification, (CommCallbackEventArgs<IGroupDetailInfo> args) =>
                {
                    if (args.Code == 0)
                    {
                        creationConversation(args.ReturenValue.Id, ConversationType.Group, name, null);
                        ContactItem item = new ContactItem()
                        {
                            Type = ContactsType.Group,
                            Id = args.ReturenValue.Id,
                            Name = string.IsNullOrEmpty(args.ReturenValue.Name)?args.ReturenValue.Id: args.ReturenValue.Name,
                            Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl))
                        };
                        this.contactControl1.ContactCollection.Add(item);
                    }
                });
            }
        }

        private void label7_Click(object sender, EventArgs e)
        {
            // Opens the group settings menu to the right of the icon.
            contextMenuStrip2.Show(label7, label7.Width + 14, -10);
        }

        private void contextMenuStrip2_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Matches the item names set in the designer.
            switch (e.ClickedItem.Name)
            {
                case "Modify":
                    UpdateModify();
                    break;
                case "AddUser":
                    AddGroupUser();
                    break;
                case "UpdateName":
                    UpdateGroupName();
                    break;
                case "UpdateAvatar":
                    UpdateGroupAvatar();
                    break;
            }
        }

        private void UpdateGroupAvatar()
        {
            ErrorForm form = new ErrorForm("暂不支持修改群头像", null);
            form.ShowDialog();
        }

        /// <summary>
        /// On success the new group name is applied to the conversation, the contact and the title.
        /// The id is taken when the dialog closes, so a later selection change does not redirect
        /// the update.
        /// </summary>
        private void UpdateGroupName()
        {
            UpdateGroupNameForm Form = new UpdateGroupNameForm();
            if (Form.ShowForm(out string name) == DialogResult.OK)
            {
                string ID = this.conversationUI1.SelectConversation.Id;

                im.GroupModifyGroupInfo(ID, ModifyGroupInfoEnum.Name, name, (CommCallbackEventArgs args) =>
                {
                    if (args.Code == 0)
                    {
                        var Conversation = conversationUI1.ConversationCollection.Where(x => x.Id == ID).FirstOrDefault();
                        if (Conversation != null) Conversation.NickName = name;

                        ContactItem contactItem = this.contactControl1.ContactCollection.Where(x => x.Id == ID).FirstOrDefault();
                        if (contactItem != null) contactItem.Name = name;

                        this.label1.Text = name;

                        conversationUI1.Invalidate();
                    }
                });
            }
        }

        /// <summary>
        /// Changes the group notice, then fetches the group details again to refresh the cache and
        /// the notice label, using the same placeholder as the first load.
        /// </summary>
        private void UpdateModify()
        {
            UserProfile userProfile = this.userInfoCache[im.UserID];
            ModifyPlacardForm Form = new ModifyPlacardForm(userProfile);
            if (Form.ShowForm(out string placard) == DialogResult.OK)
            {
                string id = this.conversationUI1.SelectConversation.Id;
                im.GroupModifyGroupInfo(id, ModifyGroupInfoEnum.Announcement, placard, (CommCallbackEventArgs args) =>
                {
                    if (args.Code == 0)
                    {
                        im.GroupGetGroupInfo(id, (CommCallbackEventArgs<IGroupDetailInfo> args1) =>
                        {
                            if (args1.Code == 0)
                            {
                                var groupDetailInfo = new GroupDetailInfo()
                                {
                                    Id = args1.ReturenValue.Id,
                                    Name = args1.ReturenValue.Name,
                                    FaceUrl = args1.ReturenValue.FaceUrl,
                                    OwnerAccount = args1.ReturenValue.OwnerAccount,
                                    Notification = !string.IsNullOrEmpty(args1.ReturenValue.Notification) ? args1.ReturenValue.Notification : "暂无群公告!"
                                };

                                groupDetailInfoCache[id] = groupDetailInfo;
                                this.label2.Text = groupDetailInfoCache[id].Notification;
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Offers the friends who are not yet members of the selected group. After a confirmed,
        /// non-empty selection the members are added. The member list is then reloaded and redrawn
        /// whatever the add result code.
        /// </summary>
        private void AddGroupUser()
        {
            string ID = this.conversationUI1.SelectConversation.Id;
            var ContactItems = this.contactControl1.ContactCollection.Where(x => x.Type == ContactsType.Friend).ToList();
            List<GroupMemberInfo> GroupMemberInfos = groupMemberInfoCache[ID];


            ContactItems.RemoveAll(x => x.Type == ContactsType.Group);

            foreach (GroupMemberInfo item in GroupMemberInfos)
                ContactItems.RemoveAll(x => x.Id == item.UserID);

            // The selection dialog is obtained through SystemCommand.GetService<IUserSelect>.
            var select = SystemCommand.GetService<IUserSelect>();
            select.Init(false, ContactItems.ToArray());
            if (select.Open(out IContacts[] contacts) == DialogResult.OK)
            {
                if (contacts.Count() > 0)
                    im.GroupAddMember(ID, contacts.Select(x => x.Id).ToArray(), (CommCallbackEventArgs<string[]> args) =>
                    {
                        im.GroupGetMemberInfoList(ID, (CommCallbackEventArgs<IGroupMemberInfo[]> args1) =>
                        {
                            if (args1.Code == 0)
                            {
                                List<GroupMemberInfo> groupMemberInfos = new List<GroupMemberInfo>();
                                this.groupMemberInfoCache[ID] = groupMemberInfos;
                                foreach (IGroupMemberInfo groupMemberInfo in args1.ReturenValue)
                                {

                                    GroupMemberInfo member = new GroupMemberInfo()
                                    {
                                        JoinTime = groupMemberInfo.JoinTime,
                                        UserID = groupMemberInfo.UserID,
                                        MemberRole = groupMemberInfo.MemberRole,
                                        UserInfo = getUserProfile(groupMemberInfo.UserID)
                                    };

                                    groupMemberInfos.Add(member);
                                }
                                this.listBox1.Items.Clear();
                                foreach (GroupMemberInfo groupMemberInfo in groupMemberInfoCache[ID])
                                {
                                    this.listBox1.DisplayMember = "UserID";
                                    this.listBox1.Items.Add(groupMemberInfo);
                                }
                                listBox1.Invalidate();
                            }
                        });
                    });
            }
        }

        private void ChatUIForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing by the user only hides the window, so conversations and caches survive.
            // Other close reasons are not cancelled.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }

        private void chatUI1_LoadUserImg(object sender, LoadUserInfoEventArgs e)
        {
            // Supplies the chat control with profiles through getUserProfile, which can return a
            // placeholder that fills in later.
            e.User = getUserProfile(e.UserId);
            
        }

        private void conversationUI1_LoadUserName(object sender, LoadUserNameEventArgs e)
        {
            // Supplies the conversation list with nicknames, falling back to the user id until the
            // profile arrives.
            e.Name = getUserProfile(e.UserId).NickName;
        }

      

        /// <summary>
        /// Clears the open conversation's unread count locally when the window is activated.
        /// Nothing is reported to the server here.
        /// </summary>
        private void ChatUIForm_Activated(object sender, EventArgs e)
        {
            if (conversationUI1.SelectConversation?.UnReadNum > 0)
            {
                conversationUI1.SelectConversation.UnReadNum = 0;
                conversationUI1.Invalidate();
            }
        }

        private void ChatUIForm_KeyDown(object sender, KeyEventArgs e)
        {
           // Escape calls Close, which FormClosing turns into hiding the window.
           if(e.KeyData == Keys.Escape)
            {
                this.Close();
            }
        }

        private void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutUsForm aboutUsForm = new AboutUsForm();
            aboutUsForm.ShowDialog();
        }

        private void label9_Click(object sender, EventArgs e)
        {
            if (im.Status != LoginStatus.Logined) return;
            try
            {
                // The wait cursor is put back in the finally block even if RefreshUI throws.
                label9.Cursor = Cursors.WaitCursor;
                RefreshUI();
            }
            finally
            {
                label9.Cursor = Cursors.Hand;
            }
        }
        /// <summary>
        /// Clears the profile cache and the contacts, then requests the user's own profile and the
        /// contacts, which in turn load the conversations. When applications are configured, the
        /// work page and any missing application entries are added. The Contains checks keep
        /// repeated refreshes from adding duplicates.
        /// </summary>
        public void RefreshUI()
        {
            this.userInfoCache.Clear();
            this.contactControl1.ContactCollection.Clear();
            this.contactControl1.Invalidate();

            this.Get_UserProfile();
            this.Get_FriendProfileGroupList();

            if (Configuration.CustomPanels.Count > 0)
            {
                if (!pageControl1.Contains("work"))
                {
                    PageControl.Item item = new PageControl.Item();
                    item.Name = "work";
                    item.Caption = "工作台";
                    item.Default = Resources.work_def;
                    item.Select = Resources.work_select;
                    item.Focus = Resources.work_fouse;
                    this.pageControl1.AddControl(item);
                }
                foreach (var item in Configuration.CustomPanels)
                {
                    if (!listBox2.Items.Contains(item))
                        listBox2.Items.Add(item);
                }
            }
        }

        void IMainForm.OpenConversation(string conv_id,ConversationType conversationType) 
        {
            // The name comes from a cached profile when there is one, otherwise it stays null. No
            // face is passed.
            string name = null;
            if (userInfoCache.ContainsKey(conv_id))
            {
                UserProfile userProfile = userInfoCache[conv_id];
                name = string.IsNullOrEmpty(userProfile.NickName) ? userProfile.UserID : userProfile.NickName;
            }
            creationConversation(conv_id, conversationType, name, null);
        }

        /// <summary>
        /// Complete wraps the current contact collection with code 0, and a null callback is
        /// ignored. When the collection is empty, LoadContact is started and its successful result
        /// is added before Complete runs for it.
        /// </summary>
        void IMainForm.GetContacts(CommCallback<IContacts[]> callback)
        {
            if (contactControl1.ContactCollection.Count == 0)
            { 
                LoadContact((args) =>
                {
                    if (args.Code == 0)
                    {
                        contactControl1.ContactCollection.AddRange(args.ReturenValue);
                        Complete();
                    }
                });
            }
            Complete();

            void Complete()
            {
                if (callback == null) return;
                callback(new CommCallbackEventArgs<IContacts[]>(0, "", contactControl1.ContactCollection.ToArray()));
            }
            
        }

        IEnumerable<IConversation> IMainForm.GetUnReadConversation()
        {
            // The filter is lazy, so unread counts are read when the caller enumerates.
            return conversationUI1.ConversationCollection.Where(x => x.UnReadNum > 0);
        }

        /// <summary>
        /// This window has no navigation badges; its conversation list draws each unread count,
        /// so it is repainted.
        /// </summary>
        void IMainForm.UpdateNavigationMsgCount(string name, int count)
        {
            conversationUI1.Invalidate();
        }

        private void chatUI1_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is sent.
            string fileName = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            
            SendFile(fileName);
        }

        /// <summary>
        /// Only file drops are accepted. Anything else is refused.
        /// </summary>
        private void chatUI1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Draws an application row: a tint for hot or selected state, a 23 px icon 10 px from the
        /// left, and the caption from 50 px.
        /// </summary>
        private void listBox2_DrawItem(object sender, DrawItemEventArgs e)
        {
            var item = listBox2.Items[e.Index];

            ApplicationInfo applicationInfo = item as ApplicationInfo;

            if (applicationInfo != null)
            {
                // The states are compared for equality, so a state that combines several flags
                // gets no tint.
                if (e.State == DrawItemState.HotLight)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(30, 50, 50, 50)))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }
                else if (e.State == DrawItemState.Selected)
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(100, 48, 154, 232)))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }

                int iconSize = 23;
                // Centers the icon vertically. With ItemHeight 34 it sits 5 px below the row top.
                Rectangle rectangle = new Rectangle(e.Bounds.X + 10, e.Bounds.Y + (e.Bounds.Height - iconSize) / 2, iconSize, iconSize);
                e.Graphics.DrawImage(applicationInfo.Icon, rectangle);

                using (Font font= new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134))))
                {
                    TextRenderer.DrawText(e.Graphics, applicationInfo.Caption , font, new Rectangle(e.Bounds.X + 50, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height), Color.Black, TextFormatFlags.VerticalCenter);
                }
            }
        }

        private void CustomForm_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(borderColor))
            {
                // Outlines the custom panel area.
                e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, CustomForm.Width, CustomForm.Height));
            }
        }

        #region private method
        /// <summary>
        /// 隐藏自定义面板
        /// </summary>
        private void HideCustomPanel()
        {
            // Hides every application panel that is currently visible.
            foreach (var item in customPanels)
            {
                if (item.Value.Visible) item.Value.Visible = false;
            }
        }
        /// <summary>
        /// Hides the title, the message and input area, the settings icon and the member panel.
        /// </summary>
        private void HideChatPanel()
        {
            this.label1.Visible = false;
            this.splitContainer3.Visible = false; 
            this.label7.Visible = false;
            this.panel3.Visible = false;
        }
        /// <summary>
        /// true shows the member panel, hides the custom panel and gives the right-hand area its
        /// 250 px width. false collapses that area to width 0.
        /// </summary>
        private void HideOrShowGroupUser(bool isShow)
        {
            panel3.Visible = isShow;
            CustomForm.Visible = !isShow;
            if(isShow)
            {
                this.panel6.Width = 250;
                this.panel6.Visible = isShow;
            }
            else
                this.panel6.Width = 0;

        }

        /// <summary>
        /// true gives the right-hand area 250 px and shows the custom panel instead of the member
        /// panel. false swaps only the visibility of the two panels and leaves the width as it is.
        /// </summary>
        private void HideOrShowCustomPanel(bool isShow)
        {
            if (isShow)
            {
                this.panel6.Width = 250;
                this.panel6.Visible = isShow;
            }
            panel3.Visible = !isShow;
            CustomForm.Visible = isShow;
        }

        #endregion

        /// <summary>
        /// On selecting an application, a control is built for every configured application that
        /// has none yet, not only the selected one. A null result is replaced by an empty Control,
        /// and a Form is made non-top-level, borderless and docked. The chat and the other panels
        /// are then hidden and the chosen panel is shown.
        /// </summary>
        private void listBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox2.SelectedItem is ApplicationInfo item)
            {
                foreach (ApplicationInfo applicationInfo in Configuration.CustomPanels)
                {
                    if (!customPanels.Keys.Contains(applicationInfo))
                    {
                        Control control = applicationInfo.OnBuildApplicationPanel();
                        if (control == null) control = new Control();

                        if (control is Form form)
                        {
                            form.TopLevel = false;
                            form.Dock = DockStyle.Fill;
                            form.FormBorderStyle = FormBorderStyle.None;
                        }

                        splitContainer1.Panel2.Controls.Add(control);
                        customPanels.Add(applicationInfo, control);
                    }
                }


                HideChatPanel();
                HideCustomPanel();
                customPanels[item].Visible = true;
            }
        }
    }
}
