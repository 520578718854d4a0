using System.Collections.Generic;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// A tree node. Name may hold either a department or a user name.
    /// </summary>
    public interface IDepartmentItem
    {
        /// <summary>
        /// 部门Id。
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 部门的名称或者用户的名称。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 父节点
        /// </summary>
        string ParentID { get; }

        /// <summary>
        /// 子节点
        /// </summary>
        IEnumerable<IDepartmentItem> Children { get; }
    }
}
