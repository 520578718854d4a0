namespace TorsaNor.Foundation
{
    /// <summary>
    /// 联系人
    /// </summary>
    public interface IContacts
    {
        /// <summary>
        /// 联系人ID
        /// </summary>
        string Id { get; set; }
        /// <summary>
        /// 联系人名称
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        ContactsType Type { get; set; }
    }
}
