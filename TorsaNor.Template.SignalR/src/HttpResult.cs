using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using System.Net.Http;

namespace TorsaNor.Template.SignalR
{
    /// <summary>
    /// 服务端返回信息模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HttpResult<T>
    {
        /// <summary>
        /// 返回码
        /// </summary>
        /// <value>The code.</value>
        public int Code { get; set; }
        /// <summary>
        /// 返回信息
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
        /// <summary>
        /// 返回数据
        /// </summary>
        /// <value>The data.</value>
        public T Data { get; set; }
    }
}
