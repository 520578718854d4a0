/*
 * Obsolete contract with one method that returns a registration code string.
 */
using System;

namespace TorsaNor.Foundation
{
    [Obsolete]
    public interface IRegistered
    {
        /// <summary>
        /// 获取注册码。
        /// </summary>
        /// <returns></returns>
        string GetRegisteredCode();
    }
}
