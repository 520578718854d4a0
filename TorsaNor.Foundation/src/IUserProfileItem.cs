/*
 * Editable user profile fields: nickname, face URL and self signature.
 */
namespace TorsaNor.Foundation
{
    /// <summary>
    /// 编辑资料用。
    /// </summary>
    public interface IUserProfileItem
    {
        string NickName { get; set; }

        string FaceUrl { get; set; }

        string SelfSignature { get; set; }
    }
}
