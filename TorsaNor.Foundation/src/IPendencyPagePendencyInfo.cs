using System;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// Obsolete pending-request record.
    /// </summary>
    [Obsolete]
    public interface IPendencyPagePendencyInfo
    {
        /// <summary>
        /// 来源
        /// </summary>
        string add_source { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        DateTime add_time { get; set; }

        /// <summary>
        /// 验证信息
        /// </summary>
        string add_wording { get; set; }
            
        /// <summary>
        /// 账号。
        /// </summary>
        string UserID { get; set; }

        /// <summary>
        /// 昵称。
        /// </summary>
        string nick_name { get; set; }
    }
}
