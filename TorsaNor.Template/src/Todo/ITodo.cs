namespace TorsaNor.Template.Todo
{
    /// <summary>
    /// 待办事项服务，其他插件通过容器获取。
    /// </summary>
    public interface ITodo
    {
        /// <summary>
        /// 事项完成
        /// </summary>
        void Complete(string id);

        /// <summary>
        /// 按业务模块和主键完成事项
        /// </summary>
        void Complete(string model, string key);

        /// <summary>
        /// 创建事项，返回新事项的Id
        /// </summary>
        string Create(TodoEntity todo);

        /// <summary>
        /// 获取当前用户的事项列表
        /// </summary>
        /// <param name="complete">是否已完成</param>
        TodoEntity[] GetList(bool complete);
    }
}
