/*
 * Sends JSON requests to a server host with WebClient and turns each reply into an HttpResult<T>
 * envelope of code, message and data. Get forwards to HostPerform, which reads the host and keys
 * from the configuration service. HostPerformAsync does the same work awaited, but takes its
 * address and keys from the im argument. Both add the AccessSecret and AccessKey headers, put args
 * in the query string, and send body either as the POST content or as the path of the file to
 * upload. A server error reply becomes an exception whose message is the reply body.
 */
using Newtonsoft.Json;
using TorsaNor.FrameWork;
using TorsaNor.Foundation;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorsaNor.Template.Todo
{
    /// <summary>
    /// 请求帮助类
    /// </summary>
    public class HttpHelper
    {
        public static HttpClient client = new HttpClient();
        private static IConfiguration _configuration;
        /// <summary>
        /// Resolved through SystemCommand's service lookup on first read and kept in the static
        /// field afterwards, so every later request reuses the same configuration object.
        /// </summary>
        private static IConfiguration Configuration
        {
            get
            {
                if (_configuration == null)
                    _configuration = SystemCommand.GetService<IConfiguration>();
                return _configuration;
            }
        }
        /// <summary>
        /// Get请求
        /// </summary>
        /// <typeparam name="T">返回结果类型</typeparam>
        /// <param name="action">请求url</param>
        /// <param name="args">参数 </param>
        /// <returns></returns>
        public static HttpResult<T> Get<T>(string action, System.Collections.Generic.Dictionary<string, object> args = null)
        {
            // GET sends no body; args, if given, become the query string.
            return HostPerform<T>(HttpType.GET, action, args);
        }
        /// <summary>
        /// 主机请求
        /// </summary>
        /// <typeparam name="T">返回值列席</typeparam>
        /// <param name="type">请求类型</param>
        /// <param name="action">请求url</param>
        /// <param name="args">参数 </param>
        /// <returns></returns>
        public static HttpResult<T> HostPerform<T>(HttpType type, string action, System.Collections.Generic.Dictionary<string, object> args = null, string body = null)
        {
            // Checked before any request is built, so a missing secret fails at once; AccessKey is
            // not checked.
            if (string.IsNullOrEmpty(Configuration.AccessSecret))
                throw new Exception("请设置服务端令牌");
            string uri = Configuration.Host + action;
            Exception exception = null;
            string result = string.Empty;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Headers.Add("AccessSecret", Configuration.AccessSecret);
                    wc.Headers.Add("AccessKey", Configuration.AccessKey);
                    wc.Headers.Add("Content-Type", "application/json");
                    wc.Encoding = System.Text.Encoding.UTF8;

                    if (args != null)
                    {
                        // Values are URL-encoded, keys are not, and a trailing "&" is always
                        // left, e.g. {Id:5} gives "?Id=5&"; an empty dictionary still adds "?".
                        uri += "?";
                        foreach (var item in args)
                        {
                            uri += $"{item.Key}={WebUtility.UrlEncode(Convert.ToString(item.Value))}&";
                        }
                    }

                    // POST sends body as the request content, or an empty string when it is null,
                    // while args still go only into the query string.
                    switch (type)
                    {
                        case HttpType.POST:
                            result = wc.UploadString(uri, body ?? string.Empty);
                            break;
                        case HttpType.GET:
                            result = wc.DownloadString(uri);
                            break;
                        case HttpType.Upload:
                            // Replaces the JSON content type set above; for an upload, body is the
                            // path of the local file to send.
                            wc.Headers["Content-Type"] = "application/form-data";
                            // WebClient appends QueryString to the address, so the server receives
                            // the file name, without its directory, as fname.
                            wc.QueryString["fname"] = System.IO.Path.GetFileName(body);
                            var file = wc.UploadFile(uri, body);
                            // UploadFile returns the raw reply bytes, which are decoded as UTF-8
                            // here to match the string the other branches produce.
                            result = System.Text.Encoding.UTF8.GetString(file);
                            break;
                        default:
                            throw new Exception("暂未实现该类型的请求方式");
                    }
                }
            }
            catch (WebException ex)
            {
                // With a reply, such as a 500 with an error body, the body text becomes the
                // message and the WebException is kept as the inner exception. Without one, such
                // as on a timeout or a refused connection, the WebException itself is thrown.
                // Other exception types are not caught and pass straight out.
                if (ex.Response != null)
                {
                    using (WebResponse response = ex.Response)
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        exception = new Exception(reader.ReadToEnd(), ex);
                    }
                }
                else
                    exception = ex;
            }
            // Thrown only after the WebClient has been disposed and the catch has closed the
            // response.
            if (exception != null)
                throw exception;
            // The reply must be JSON shaped like HttpResult<T>; Code is not inspected here, so
            // callers receive whatever code and message the server sent.
            HttpResult<T> info = JsonConvert.DeserializeObject<HttpResult<T>>(result);
            return info;
        }

        /// <summary>
        /// 主机请求
        /// </summary>
        /// <typeparam name="T">返回值列席</typeparam>
        /// <param name="type">请求类型</param>
        /// <param name="action">请求url</param>
        /// <param name="args">参数 </param>
        /// <returns></returns>
        public static async Task<HttpResult<T>> HostPerformAsync<T>(HttpType type, IM im, string action, System.Collections.Generic.Dictionary<string, object> args = null, string body = null)
        {
            // Same flow as HostPerform, except that the address and both keys come from im's
            // ServerAddress, AccessSecret and AccessKey rather than from the configuration.
            if (string.IsNullOrEmpty(im.AccessSecret))
                throw new Exception("请设置服务端令牌");
            string uri = im.ServerAddress + action;
            Exception exception = null;
            string result = string.Empty;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Headers.Add("AccessSecret", im.AccessSecret);
                    wc.Headers.Add("AccessKey", im.AccessKey);
                    wc.Headers.Add("Content-Type", "application/json");
                    wc.Encoding = System.Text.Encoding.UTF8;

                    if (args != null)
                    {
                        uri += "?";
                        foreach (var item in args)
                        {
                            uri += $"{item.Key}={WebUtility.UrlEncode(Convert.ToString(item.Value))}&";
                        }
                    }

                    switch (type)
                    {
                        case HttpType.POST:
                            // Each branch awaits the TaskAsync form of the same WebClient call, so
                            // the using block keeps the client alive until the transfer ends.
                            result = await wc.UploadStringTaskAsync(uri, body ?? string.Empty);
                            break;
                        case HttpType.GET:
                            result = await wc.DownloadStringTaskAsync(uri);
                            break;
                        case HttpType.Upload:
                            wc.Headers["Content-Type"] = "application/form-data";
                            wc.QueryString["fname"] = System.IO.Path.GetFileName(body);
                            var file = await wc.UploadFileTaskAsync(uri, body);
                            result = System.Text.Encoding.UTF8.GetString(file);
                            break;
                        default:
                            throw new Exception("暂未实现该类型的请求方式");
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (WebResponse response = ex.Response)
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        // Same conversion as in HostPerform: the reply body becomes the message
                        // and the WebException becomes the inner exception.
                        exception = new Exception(reader.ReadToEnd(), ex);
                    }
                }
                else
                    exception = ex;
            }
            if (exception != null)
                throw exception;
            HttpResult<T> info = JsonConvert.DeserializeObject<HttpResult<T>>(result);
            return info;
        }
    }

    public class HttpResult<T>
    {
        /// <summary>
        /// 结果状态码
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 数据内容
        /// </summary>
        public T Data { get; set; }
    }
}
