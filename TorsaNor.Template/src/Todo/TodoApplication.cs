using System;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using TorsaNor.Template.Properties;
using TorsaNor.Template.Todo;

namespace TorsaNor.Template.Todo
{
    /// <summary>
    /// 待办事项应用程序
    /// </summary>
    public class TodoApplication : IApplication
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return "待办"; }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public ApplicationTypeEnum Type
        {
            get { return ApplicationTypeEnum.App; }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public System.Drawing.Image Icon
        {
            get { return Resources.todo_icon; }
        }
        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="container"></param>
        void IApplication.Startup(IApplicationContainer container)
        {
            // These registrations happen only when the host calls Startup through the IApplication
            // interface, which this class implements explicitly.
            container.Register<IApplicationPanel, TodoPanel>();
            container.Register<ITodo, TodoActions>();
        }
    }
}
