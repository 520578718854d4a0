using System;

namespace TorsaNor.Template.Todo
{
    public class TodoEntity
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 发起人 可以为空
        /// </summary>
        public string Sponsor { get; set; }

        /// <summary>
        /// 处理人 
        /// </summary>
        public string Handler { get; set; }
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsComplete { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 业务模块名称
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// 业务模块主管
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 命令指令
        /// </summary>
        public TorsaNor.Foundation.CommandAgentArgument Command { get; set; }
    }
}
