namespace TorsaNor.FrameWork
{
    /// <summary>
    /// 用户授权类型
    /// </summary>
    public enum UserTypeEnum
    {
        /// <summary>
        /// 免费用户
        /// </summary>
        Free = 0,
    }

    /// <summary>
    /// 授权校验
    /// </summary>
    public static class Project
    {
        /// <summary>
        /// No licence can be checked here, so every user counts as Free.
        /// </summary>
        public static UserTypeEnum Verify()
        {
            return UserTypeEnum.Free;
        }
    }

    /// <summary>
    /// 授权过期通知，主窗体实现。
    /// </summary>
    public interface IOverdue
    {
        bool Overdue { set; }
    }
}
