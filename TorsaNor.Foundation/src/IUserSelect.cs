using System.Windows.Forms;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// 员工选择器。
    /// </summary>
    public interface IUserSelect
    {

        /// <summary>
        /// 初始化。
        /// </summary>
        /// <param name="isContainGroup"></param>
        /// <param name="contacts"></param>
        void Init(bool isContainGroup, IContacts[] contacts = null);

        /// <summary>
        /// 打开选择器
        /// </summary>
        /// <param name="select_users"></param>
        /// <returns></returns>
        DialogResult Open(out IContacts[] select_users);
    }
}
