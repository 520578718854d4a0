/*
 * A card button that pairs a display title with the command argument attached to it.
 */
namespace TorsaNor.Foundation.Implementation
{
    public class ActionCardButton
    {
        /// <summary>
        /// 按钮名称
        /// </summary>
        public string Title { get; set; }

        public CommandAgentArgument Command { get; set; }
    }
}
