/*
 * Thin wrappers that POST user and department sync data through HttpMessageHelper.HostPerform,
 * using the IM in IMApp.Instance for address and keys. A failed reply becomes an exception.
 */
using Newtonsoft.Json;
using TorsaNor.Foundation;
using System;

namespace TorsaNor.Template.SignalR
{
    public class HttpApi : IHttpApi
    {
        public void MemberSync(params IUserProfile[] users)
        {
            // The users become one JSON array. The call counts as failed unless Code is 0 and Data
            // is true.
            var r = HttpMessageHelper.HostPerform<bool>(HttpType.POST, IMApp.Instance, "/api/member/sync", body: JsonConvert.SerializeObject(users));
            if (r.Code != 0 || !r.Data) throw new Exception("同步用户失败！");
        }
        public void MemberSync(string pars)
        {
            var r = HttpMessageHelper.HostPerform<bool>(HttpType.POST, IMApp.Instance, "/api/member/sync", body: pars);
            if (r.Code != 0 || !r.Data) throw new Exception("同步用户失败！");
        }
        public void DepartmentSync(string pars)
        {
            // Only Code is checked here; Data is read as a plain object and ignored.
            var r = HttpMessageHelper.HostPerform<Object>(HttpType.POST, IMApp.Instance, "/api/department/sync", body: pars);
            if (r.Code != 0) throw new Exception("同步部门失败！");
        }
    }
}
