using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Agent;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 界面配置：消息渲染器、表情、工作台应用，以及会话切换和卡片点击的钩子。
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// One renderer per key, created on first use; renderers keep download state, so they are
        /// shared rather than made per call.
        /// </summary>
        private static Dictionary<string, MessageRenderer> renderers;
        private static MessageRenderer unloadedRenderer;

        /// <summary>
        /// 表情集合
        /// </summary>
        public static EmojiManager EmojiManager { get; } = new EmojiManager();

        /// <summary>
        /// 工作台应用，插件注册 IApplicationPanel 时加入。
        /// </summary>
        public static List<ApplicationInfo> CustomPanels { get; } = new List<ApplicationInfo>();

        /// <summary>
        /// 当前会话改变。A handler may set e.Panel to show a side panel for the conversation.
        /// </summary>
        public static event EventHandler<ConversationChangeEventArgs> ConversationChange;

        /// <summary>
        /// Renderer for "text", "image", "face", "file" or a template's TemplateID; a null or
        /// unknown key gets the "unsupported message" renderer.
        /// </summary>
        public static MessageRenderer GetMessageRenderer(string key)
        {
            if (renderers == null)
                renderers = new Dictionary<string, MessageRenderer>
                {
                    ["text"] = new TextMessageRenderer(),
                    ["image"] = new ImageMessageRenderer(),
                    ["face"] = new FaceMessageRenderer(),
                    ["file"] = new FileMessageRenderer(),
                    ["action_card"] = new CardMessageRenderer(),
                    ["dictionary"] = new WeiXinMessageRenderer(),
                    ["imageNotification"] = new ImageNotificationRenderer(),
                };
            if (key != null && renderers.TryGetValue(key, out MessageRenderer renderer))
                return renderer;
            return unloadedRenderer ?? (unloadedRenderer = new UnloadedMessageRenderer());
        }

        /// <summary>
        /// Each change starts without a side panel; the handlers decide whether one is shown.
        /// </summary>
        public static void OnConversationChange(ConversationChangeEventArgs e)
        {
            e.Panel = null;
            ConversationChange?.Invoke(null, e);
        }

        /// <summary>
        /// 图文卡片点击：the card's command runs through the registered ICommandAgent, as for the
        /// dictionary card; without an agent the click does nothing.
        /// </summary>
        public static void OnWeiXinItemClick(object command)
        {
            if (command is CommandAgentArgument argument)
                SystemCommand.GetService<ICommandAgent>()?.Execution(argument);
        }
    }

    /// <summary>
    /// 表情
    /// </summary>
    public class Emoji
    {
        public int Index { get; set; }

        /// <summary>
        /// Null draws the error image in its place.
        /// </summary>
        public Image Image { get; set; }
    }

    /// <summary>
    /// The emoji set, in the order the picker shows it.
    /// </summary>
    public class EmojiManager : Collection<Emoji>
    {
        /// <summary>
        /// The faces the picker offers; their pictures are blank placeholders.
        /// </summary>
        public EmojiManager()
        {
            for (int i = 0; i < 16; i++)
                Add(new Emoji { Index = i, Image = Properties.Resources.send_face });
        }

        /// <summary>
        /// An index not in the set gives an emoji without an image.
        /// </summary>
        public Emoji GetEmoji(int index)
        {
            return this.FirstOrDefault(x => x.Index == index) ?? new Emoji { Index = index };
        }
    }
}
