using System;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// 群待决对象（申请及邀请）
    /// </summary>
    public interface IGroupPendency
    {
        /// <summary>
        /// Id of the group the request or invite belongs to.
        /// </summary>
        string GroupID { get; set; }
        /// <summary>
        /// 发送者ID
        /// </summary>
        string FromIdentifier { get; set; }
        /// <summary>
        /// 接收者ID
        /// </summary>
        string ToIdentifier { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>
        DateTime AddTime { get; set; }
        /// <summary>
        /// 变更类型
        /// </summary>
        GroupPendencyType PendencyType { get; set; }
        /// <summary>
        /// 处理标记
        /// </summary>
        IGroupPendencyHandle Handled { get; set; }
        /// <summary>
        /// 处理结果
        /// </summary>
        IGroupPendencyHandleResult HandleResult { get; set; }
        /// <summary>
        /// 邀请/申请加入信息
        /// </summary>
        string ApplyInviteMsg { get; set; }
        /// <summary>
        /// 被邀请加入群验证信息 
        /// </summary>
        string ApprovalMsg { get; set; }
    }
}
