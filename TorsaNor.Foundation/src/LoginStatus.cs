namespace TorsaNor.Foundation
{
    /// <summary>
    /// Login state; the member OffIine is spelled with a capital I.
    /// </summary>
    public enum LoginStatus
    {
        /// <summary>
        /// 没有登录状态。
        /// </summary>
        NotLoggedIn = 0,

        /// <summary>
        /// 正在登录。
        /// </summary>
        Logging = 1,

        /// <summary>
        /// 已登录状态。
        /// </summary>
        Logined = 2,

        /// <summary>
        /// 掉线状态。
        /// </summary>
        OffIine = 3,
    }
}
