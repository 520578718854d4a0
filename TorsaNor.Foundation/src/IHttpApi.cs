namespace TorsaNor.Foundation
{
    /// <summary>
    /// Syncs member and department data, either as profiles or as a raw string.
    /// </summary>
    public interface IHttpApi
    {
        /// <summary>
        /// 提交用户联系人信息。
        /// </summary>
        /// <param name="users"></param>
        void MemberSync(params IUserProfile[] users);

        /// <summary>
        /// 提交用户联系人信息。
        /// </summary>
        /// <param name="pars"></param>
        void MemberSync(string pars);
        /// <summary>
        /// 提供部门架构信息
        /// </summary>
        /// <param name="pars"></param>
        void DepartmentSync(string pars);
    }
}
