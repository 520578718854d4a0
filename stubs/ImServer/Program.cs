// Stand-in for the IM server that TorsaNor.Template.SignalR (hub /msghub and the /api calls) and the
// to-do plug-in talk to. Its state lives in memory and starts from the seed file named in appsettings.json.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.AddSignalR();
var s = new State(JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, builder.Configuration["Seed"])), State.Json));
builder.Services.AddSingleton(s);
var app = builder.Build();
string key = app.Configuration["AccessKey"], secret = app.Configuration["AccessSecret"];

// Every call carries the AccessKey/AccessSecret headers; a file download (a plain link) carries ?key= instead.
app.Use(async (ctx, next) =>
{
    var q = ctx.Request;
    if (q.Path == "/api/file" && HttpMethods.IsGet(q.Method) ? q.Query["key"] == key : q.Headers["AccessKey"] == key && q.Headers["AccessSecret"] == secret)
        await next();
    else
    {
        ctx.Response.StatusCode = 401;
        await ctx.Response.WriteAsync(State.Reply(null, 401, "AccessKey/AccessSecret 无效"));
    }
});
app.MapHub<MsgHub>("/msghub");

IResult R(object data, int code = 0, string msg = "") => Results.Content(State.Reply(data, code, msg), "application/json");
IResult NoGroup() => R(null, 404, "群组不存在");
async Task<T> Body<T>(HttpRequest r) => JsonSerializer.Deserialize<T>(await new StreamReader(r.Body).ReadToEndAsync(), State.Json);

// Members
app.MapGet("/api/Member/InSingle", (HttpRequest r) => { lock (s) return s.User(r.Query["user_id"]) is { } u ? R(u) : R(null, 404, "用户不存在"); });
app.MapGet("/api/member/list", () => { lock (s) return R(s.Users); });
app.MapPost("/api/member/profile_list", async (HttpRequest r) =>
{
    var ids = await Body<string[]>(r);
    lock (s) return R(s.Users.Where(u => ids.Contains(u.UserID)));
});
// Everyone else in the directory is a friend; there is no remark.
app.MapGet("/api/friend/list", (HttpRequest r) => { string me = r.Query["user_id"]; lock (s) return R(s.Users.Where(u => u.UserID != me).Select(u => new { u.UserID, Remark = (string)null, UserProfile = u })); });
app.MapPost("/api/member/sync", async (HttpRequest r) =>
{
    var list = await Body<User[]>(r);
    lock (s) foreach (var u in list) { s.Users.RemoveAll(x => x.UserID == u.UserID); s.Users.Add(u); }
    return R(true);
});
app.MapPost("/api/Member/Update", async (HttpRequest r) =>
{
    var b = await Body<JsonObject>(r);
    lock (s)
    {
        if (s.User((string)b["UserID"]) is not { } u) return R(null, 404, "用户不存在");
        if (b.ContainsKey("NickName")) u.NickName = (string)b["NickName"];
        if (b.ContainsKey("FaceUrl")) u.FaceUrl = (string)b["FaceUrl"];
        if (b.ContainsKey("DeptID")) u.DeptID = (string)b["DeptID"];
        return R(null);
    }
});

// Departments
app.MapGet("/api/department/list", () => { lock (s) return R(s.Departments); });
app.MapGet("/api/department/user_list", (HttpRequest r) => { string d = r.Query["dept_id"]; lock (s) return R(s.Users.Where(u => u.DeptID == d)); });
app.MapGet("/api/department/unjoined_member_list", () => { lock (s) return R(s.Users.Where(u => !s.Departments.Any(d => d.Id == u.DeptID))); });
app.MapPost("/api/department/sync", async (HttpRequest r) =>
{
    var list = await Body<Dept[]>(r);
    lock (s) foreach (var d in list) { s.Departments.RemoveAll(x => x.Id == d.Id); s.Departments.Add(d); }
    return R(true);
});

// Groups
app.MapPost("/api/group/create", async (HttpRequest r) =>
{
    var g = await Body<Group>(r);
    lock (s)
    {
        if (string.IsNullOrEmpty(g.Id)) g.Id = Guid.NewGuid().ToString("N");
        if (s.Group(g.Id) != null) return R(null, 409, "群组已存在");
        g.Members = [new Member { UserID = g.Owner, Role = 2 }];
        s.Groups.Add(g);
        return R(g);
    }
});
app.MapPost("/api/group/delete", (HttpRequest r) => { lock (s) return s.Groups.RemoveAll(g => g.Id == r.Query["group_id"]) > 0 ? R(null) : NoGroup(); });
app.MapPost("/api/group/add_member", async (HttpRequest r) =>
{
    var ids = await Body<string[]>(r);
    lock (s)
    {
        if (s.Group(r.Query["group_id"]) is not { } g) return NoGroup();
        g.Members.AddRange(ids.Distinct().Where(id => s.User(id) != null && !g.Has(id)).Select(id => new Member { UserID = id }));
        return R(null);
    }
});
app.MapPost("/api/group/remove_member", async (HttpRequest r) =>
{
    var ids = await Body<string[]>(r);
    lock (s)
    {
        if (s.Group(r.Query["group_id"]) is not { } g) return NoGroup();
        g.Members.RemoveAll(m => ids.Contains(m.UserID));
        return R(null);
    }
});
// Keys as in IM.GroupModifyGroupInfo(Dictionary): groupID plus Name, FaceUri, Introduction, Notification, Owner, MaxMemberNum.
app.MapPost("/api/group/update", async (HttpRequest r) =>
{
    var b = await Body<JsonObject>(r);
    lock (s)
    {
        if (s.Group((string)b["groupID"]) is not { } g) return NoGroup();
        foreach (var (k, v) in b)
            switch (k.ToLowerInvariant())
            {
                case "name": g.Name = v?.ToString(); break;
                case "faceuri": g.FaceUrl = v?.ToString(); break;
                case "introduction": g.Introduction = v?.ToString(); break;
                case "notification": g.Notification = v?.ToString(); break;
                case "maxmembernum": g.MaxMemberNum = int.Parse(v.ToString()); break;
                case "owner":
                    if (!g.Has(v?.ToString())) return R(null, 400, "新群主不是群成员");
                    g.Owner = v.ToString();
                    g.Members.ForEach(m => m.Role = m.UserID == g.Owner ? 2 : m.Role == 2 ? 0 : m.Role);
                    break;
            }
        return R(null);
    }
});
app.MapGet("/api/Group/InSingle", (HttpRequest r) => { lock (s) return s.Group(r.Query["group_id"]) is { } g ? R(g) : NoGroup(); });
app.MapGet("/api/Group/Joined_Group_List", (HttpRequest r) => { lock (s) return R(s.Groups.Where(g => g.Has(r.Query["user_id"]))); });
app.MapGet("/api/group/Member_List", (HttpRequest r) => { lock (s) return s.Group(r.Query["group_id"]) is { } g ? R(g.Members) : NoGroup(); });
app.MapGet("/api/group/addible_member_list", (HttpRequest r) => { lock (s) return s.Group(r.Query["group_id"]) is { } g ? R(s.Users.Where(u => !g.Has(u.UserID))) : NoGroup(); });

// Files: the upload is the one "file" part of a multipart form, named by ?fname=.
app.MapPost("/api/file", async (HttpRequest r) => R(await s.Save(r)));
// Pictures are kept once: the original, large and thumbnail ids all name the uploaded bytes.
app.MapPost("/api/file/upload_image", async (HttpRequest r) => { var id = await s.Save(r); return R(new { orig_id = id, large_id = id, thumb_id = id }); });
app.MapGet("/api/file", (HttpRequest r) => { lock (s) return s.Files.TryGetValue(r.Query["id"].ToString(), out var f) ? Results.File(f.Data, "application/octet-stream", f.Name) : Results.NotFound(); });

// To-do items of the to-do plug-in
app.MapPost("/api/ToDo/Create", async (HttpRequest r) =>
{
    var t = await Body<JsonObject>(r);
    lock (s)
    {
        t["Id"] = Guid.NewGuid().ToString("N");
        t["IsComplete"] = false;
        t["CreateTime"] = DateTime.Now;
        s.Todos.Add(t);
        return R((string)t["Id"]);
    }
});
app.MapPost("/api/ToDo/Complete", (HttpRequest r) =>
{
    string id = r.Query["Id"], model = r.Query["model"], k = r.Query["key"];
    lock (s)
    {
        var hit = s.Todos.Where(t => id != null ? (string)t["Id"] == id : (string)t["Model"] == model && (string)t["Key"] == k).ToList();
        hit.ForEach(t => t["IsComplete"] = true);
        return hit.Count > 0 ? R(null) : R(null, 404, "事项不存在");
    }
});
app.MapPost("/api/ToDo/get_todo", (HttpRequest r) =>
{
    string user = r.Query["user_id"];
    bool done = bool.Parse(r.Query["complete"]);
    lock (s) return R(s.Todos.Where(t => (string)t["Handler"] == user && (bool)t["IsComplete"] == done));
});

app.Run();

class User { public string UserID { get; set; } public string NickName { get; set; } public string FaceUrl { get; set; } public string DeptID { get; set; } }
class Dept { [JsonPropertyName("deptID")] public string Id { get; set; } [JsonPropertyName("name")] public string Name { get; set; } [JsonPropertyName("parentID")] public string ParentID { get; set; } }
class Member { [JsonPropertyName("userID")] public string UserID { get; set; } [JsonPropertyName("joinDate")] public DateTime JoinDate { get; set; } = DateTime.Now; [JsonPropertyName("role")] public int Role { get; set; } }
class Group
{
    [JsonPropertyName("groupID")] public string Id { get; set; }
    [JsonPropertyName("name")] public string Name { get; set; }
    [JsonPropertyName("faceUrl")] public string FaceUrl { get; set; }
    [JsonPropertyName("owner")] public string Owner { get; set; }
    [JsonPropertyName("introduction")] public string Introduction { get; set; }
    public string Notification { get; set; }
    [JsonPropertyName("maxMemberNum")] public int MaxMemberNum { get; set; } = 200;
    [JsonPropertyName("memberNum")] public int MemberNum => Members.Count;
    [JsonPropertyName("members")] public List<Member> Members { get; set; } = [];
    public bool Has(string user) => Members.Any(m => m.UserID == user);
}
class Seed { public List<User> Users { get; set; } public List<Dept> Departments { get; set; } public List<Group> Groups { get; set; } }
/// <summary>A stored message: a C2C one goes from Sender to Peer, a group one to the members of Group.</summary>
class Msg { public long Seq; public string Sender, Peer, Group; public JsonObject Json; }

class State(Seed seed)
{
    public static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };
    public List<User> Users = seed.Users;
    public List<Dept> Departments = seed.Departments;
    public List<Group> Groups = seed.Groups;
    public List<JsonObject> Todos = [];
    public List<Msg> Messages = [];
    public Dictionary<string, (string Name, byte[] Data)> Files = [];
    /// <summary>Last message seq each user has read, keyed "user\nconversation".</summary>
    public Dictionary<string, long> ReadMarks = [];
    /// <summary>The live hub connection of each user.</summary>
    public Dictionary<string, string> Online = [];
    public long Seq;

    public static string Reply(object data, int code = 0, string msg = "") => JsonSerializer.Serialize(new { Code = code, Message = msg, Data = data }, Json);
    public User User(string id) => Users.FirstOrDefault(u => u.UserID == id);
    public Group Group(string id) => Groups.FirstOrDefault(g => g.Id == id);

    public async Task<string> Save(HttpRequest r)
    {
        var file = (await r.ReadFormAsync()).Files[0];
        using var ms = new MemoryStream();
        await file.CopyToAsync(ms);
        var id = Guid.NewGuid().ToString("N");
        lock (this) Files[id] = (r.Query["fname"].FirstOrDefault() ?? file.FileName, ms.ToArray());
        return id;
    }

    /// <summary>The users of a conversation as <paramref name="user"/> names it, or null when it is not one of theirs.</summary>
    public string[] Members(string user, string conv, bool group) =>
        group ? (Group(conv) is { } g && g.Has(user) ? g.Members.Select(m => m.UserID).ToArray() : null)
              : (User(conv) != null ? [user, conv] : null);

    /// <summary>The id under which <paramref name="user"/> sees the message's conversation, or null when it is not theirs.</summary>
    public string ConvOf(Msg m, string user) =>
        m.Group != null ? (Group(m.Group)?.Has(user) == true ? m.Group : null)
        : m.Sender == user ? m.Peer : m.Peer == user ? m.Sender : null;

    public IEnumerable<Msg> Conversation(string user, string conv) => Messages.Where(m => ConvOf(m, user) == conv);
    public long Mark(string user, string conv) => ReadMarks.GetValueOrDefault(user + "\n" + conv);

    /// <summary>The message as <paramref name="user"/> receives it.</summary>
    public JsonObject View(Msg m, string user)
    {
        var v = m.Json.DeepClone().AsObject();
        v["ConvId"] = ConvOf(m, user);
        v["IsFromSelf"] = m.Sender == user;
        v["IsRead"] = m.Sender == user || m.Seq <= Mark(user, ConvOf(m, user));
        return v;
    }

    /// <summary>The user's conversations, the latest first, with their last message and unread count.</summary>
    public JsonArray Conversations(string user) => new(Messages.GroupBy(m => ConvOf(m, user)).Where(c => c.Key != null).OrderByDescending(c => c.Last().Seq).Select(c =>
    {
        var last = c.Last();
        var g = last.Group != null ? Group(c.Key) : null;
        var u = g == null ? User(c.Key) : null;
        return (JsonNode)new JsonObject
        {
            ["ConvId"] = c.Key,
            ["Type"] = g != null ? 2 : 1,
            ["Owner"] = user,
            ["NickName"] = g?.Name ?? u?.NickName,
            ["AvatarUri"] = g?.FaceUrl ?? u?.FaceUrl,
            ["UnReadNum"] = c.Count(m => m.Sender != user && m.Seq > Mark(user, c.Key)),
            ["LastMsg"] = View(last, user),
        };
    }).ToArray());
}

/// <summary>The message hub; the user comes in the UserID header (URL-encoded).</summary>
class MsgHub(State s) : Hub
{
    string Me => (string)Context.Items["uid"];
    const int PageSize = 20;

    public override async Task OnConnectedAsync()
    {
        string uid = WebUtility.UrlDecode(Context.GetHttpContext().Request.Headers["UserID"]), old;
        Context.Items["uid"] = uid;
        lock (s) { s.Online.TryGetValue(uid, out old); s.Online[uid] = Context.ConnectionId; }
        if (old != null) await Clients.Client(old).SendAsync("RepeatLogin");
        await PushConversations(uid);
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        lock (s) if (s.Online.GetValueOrDefault(Me) == Context.ConnectionId) s.Online.Remove(Me);
        return Task.CompletedTask;
    }

    async Task PushConversations(string user)
    {
        string conn, list;
        lock (s) { conn = s.Online.GetValueOrDefault(user); list = s.Conversations(user).ToJsonString(); }
        if (conn != null) await Clients.Client(conn).SendAsync("ReceiveConversation", list);
    }

    public async Task<string> SendMessage(string json)
    {
        var m = JsonNode.Parse(json).AsObject();
        bool group = (int)m["ConvType"] == 2;
        string conv = (string)m["ConvId"];
        string[] members;
        Msg msg;
        lock (s)
        {
            members = s.Members(Me, conv, group);
            if (members == null) return State.Reply(null, 404, "会话不存在");
            if (m["Body"] is not JsonArray { Count: > 0 }) return State.Reply(null, 400, "消息内容为空");
            m["Id"] = (++s.Seq).ToString();
            m["Sender"] = Me;
            m["ServerTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            msg = new Msg { Seq = s.Seq, Sender = Me, Peer = group ? null : conv, Group = group ? conv : null, Json = m };
            s.Messages.Add(msg);
        }
        foreach (var u in members.Distinct())
        {
            string conn, view;
            lock (s) { conn = s.Online.GetValueOrDefault(u); view = new JsonArray(s.View(msg, u)).ToJsonString(); }
            if (conn != null && u != Me) await Clients.Client(conn).SendAsync("ReceiveMessage", view);
        }
        return State.Reply((string)m["Id"]);
    }

    public string GetConversationList()
    {
        lock (s) return State.Reply(s.Conversations(Me));
    }

    /// <summary>The latest page of the conversation, or the page before <paramref name="last_msg_id"/>; newest first.</summary>
    public string GetConversationMessage(string conv_id, string last_msg_id)
    {
        lock (s)
        {
            var before = last_msg_id == null ? long.MaxValue : long.Parse(last_msg_id);
            return State.Reply(new JsonArray(s.Conversation(Me, conv_id).Where(m => m.Seq < before).Reverse().Take(PageSize).Select(m => (JsonNode)s.View(m, Me)).ToArray()));
        }
    }

    /// <summary>Pages of the messages whose text holds the keyword, oldest first; a page below 1 is the last page.</summary>
    public string GetHistoryMessageList(string conv_id, string keyword, int page, int size)
    {
        lock (s)
        {
            var hits = s.Conversation(Me, conv_id).Where(m => string.IsNullOrEmpty(keyword) ||
                m.Json["Body"].AsArray().Any(b => b?["Content"]?["Text"]?.ToString().Contains(keyword) == true)).ToList();
            int pages = (hits.Count + size - 1) / size;
            if (page < 1) page = pages;
            var data = hits.Skip((page - 1) * size).Take(size).Select(m => (JsonNode)s.View(m, Me)).ToArray();
            return State.Reply(new JsonObject { ["Data"] = new JsonArray(data), ["PageCount"] = pages });
        }
    }

    public string ConvMsgRead(string conv_id)
    {
        lock (s) s.ReadMarks[Me + "\n" + conv_id] = s.Conversation(Me, conv_id).LastOrDefault()?.Seq ?? 0;
        return State.Reply(null);
    }
}
