/*
 * Card-style template body with a title, content, orientation and an ordered button list.
 * AddButton appends buttons, and ToString gives a one-line preview built from a label and the
 * title.
 */
using System.Collections.Generic;

namespace TorsaNor.Foundation.Implementation
{
    public class ActionCardTemplate:ITemplateBody
    {
        public string TemplateID { get; set; } = "action_card";

        public string Title { get; set; }

        public string Content { get; set; }

        public int Orientation { get; set; } = 0;

        /// <summary>
        /// The list is created once and has no setter, so buttons are added in place and callers
        /// may also change it directly.
        /// </summary>
        public List<ActionCardButton> ButtonList { get; } = new List<ActionCardButton>();

        /// <summary>
        /// 新增按钮。
        /// </summary>
        /// <param name="title">按钮标签。</param>
        /// <param name="command">执行动作。</param>
        public void AddButton(string title, CommandAgentArgument command)
        {
            ButtonList.Add(new ActionCardButton
            {
                Title = title,
                Command = command,
            });
        }

        public override string ToString()
        {
            return "[卡片消息]：" + Title;
        }
    }
}
