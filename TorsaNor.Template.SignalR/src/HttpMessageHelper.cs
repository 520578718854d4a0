/*
 * Blocking and async HTTP calls to the IM server. Each call appends the action to
 * im.ServerAddress, adds the AccessSecret and AccessKey headers, and sends a GET, a JSON POST or a
 * file upload through a fresh WebClient. The reply text is then parsed into HttpResult<T>. When
 * the server answers with an error status, its reply body becomes the message of a new exception
 * wrapping the WebException.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
namespace TorsaNor.Template.SignalR
{
    public class HttpMessageHelper
    {
        public static System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

        /// <summary>
        /// Obsolete with error set to true turns any call to this method into a compile error. The
        /// method is an HttpWebRequest-based POST that returns the raw reply text.
        /// </summary>
        [Obsolete("Please Use Suggested Function ", true)]
        public static string TestPost(Foundation.IM im, string action, object body = null)
        {
            if (string.IsNullOrEmpty(im.AccessSecret)) throw new Exception("请设置服务端令牌");
            var url_string = im.ServerAddress + action;
            var result_string = string.Empty;
            var encoding = new System.Text.UTF8Encoding();
            byte[] data = null;
            // Unlike HostPerform, body here is any object, serialized to JSON; its UTF-8 bytes
            // later set ContentLength.
            if (body != null)
            {
                var param = Newtonsoft.Json.JsonConvert.SerializeObject(body);
                data = encoding.GetBytes(param);
            }
            System.Net.HttpWebRequest request = null;
            System.Exception ex = null;
            try
            {
                request = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(new Uri(url_string));
                request.ServicePoint.ConnectionLimit = 100;
                request.ServicePoint.Expect100Continue = false;
                request.Proxy = null;
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers.Add("AccessSecret", im.AccessSecret);
                request.Headers.Add("AccessKey", im.AccessKey);
                // Timeout is in milliseconds, so a request waits up to 100 seconds.
                request.Timeout = 100000;
                request.UseDefaultCredentials = true;
                // ContentLength starts at 0 so that a POST without a body still sends an empty
                // request.
                request.ContentLength = 0;
                if (body != null)
                {
                    request.ContentLength = data.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                }
                var response = (System.Net.HttpWebResponse)request.GetResponse();
                using (var stream = response.GetResponseStream())
                {
                    var reader = new System.IO.StreamReader(stream, encoding);
                    result_string = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();
                }
                response.Close();
            }
            catch (System.Net.WebException exc)
            {
                // GetResponse throws WebException for error statuses such as 404 or 500, and that
                // exception carries the Response. Its body text becomes the new exception's
                // message, so the server's explanation reaches the caller. Without a Response (for
                // example a timeout), the original exception is kept.
                if (exc.Response != null)
                {
                    var reader = new System.IO.StreamReader(exc.Response.GetResponseStream(), encoding);
                    ex = new System.Exception(reader.ReadToEnd(), exc);
                }
                else ex = exc;
            }
            finally
            {
                // Abort runs on every path, releasing the connection after the reply has been read
                // or has failed.
                request.Abort();
            }
            // The exception is rethrown only after finally has run, so the caller gets either the
            // reply text or exactly one exception.
            if (ex != null) throw ex;

            return result_string;
        }

        /// <summary>
        /// Shorthand for a GET; args become the query string.
        /// </summary>
        public static HttpResult<T> Get<T>(Foundation.IM im, string action, Dictionary<string, object> args = null)
        {
            return HostPerform<T>(HttpType.GET, im, action, args);
        }

        /// <summary>
        /// Runs a blocking request and deserializes the reply into HttpResult&lt;T&gt;. For POST,
        /// body is the JSON text; for Upload, it is the local file path.
        /// </summary>
        public static HttpResult<T> HostPerform<T>(HttpType type, Foundation.IM im, string action, Dictionary<string, object> args = null, string body = null)
        {
            // The secret is checked before any network work, so a missing token fails with no
            // request sent. im is read directly and must not be null.
            if (string.IsNullOrEmpty(im.AccessSecret)) throw new Exception("请设置服务端令牌");
            // No separator is added, so action must start with '/', as every caller in HttpApi
            // does.
            var url_string = im.ServerAddress + action;
            Exception ex = null;
            string result = string.Empty;
            try
            {

                // A new WebClient is made for each call, and the using block disposes it when the
                // request ends.
                using (var wc = new System.Net.WebClient())
                {
                    wc.Headers.Add("AccessSecret", im.AccessSecret);
                    wc.Headers.Add("AccessKey", im.AccessKey);
                    // This header serves POST and GET; the Upload case replaces it below.
                    wc.Headers.Add("Content-Type", "application/json");
                    // This encoding governs how UploadString encodes the body and how
                    // DownloadString decodes the reply. The Upload reply is decoded separately
                    // below.
                    wc.Encoding = System.Text.Encoding.UTF8;
                    if (args != null)
                    {
                        // Query values are URL-encoded, so a value holding '&', '=' or spaces
                        // stays one value. A trailing '&' is always left, as in "?a=1&b=2&".
                        url_string += "?";
                        foreach (var item in args)
                        {
                            url_string += string.Format("{0}={1}&", item.Key, System.Net.WebUtility.UrlEncode(Convert.ToString(item.Value)));
                        }
                    }
                    switch (type)
                    {
                        case HttpType.POST:
                            // WebClient sends a POST when it uploads a string; a null body is sent
                            // as an empty string.
                            result = wc.UploadString(url_string, body == null ? string.Empty : body);
                            break;
                        case HttpType.GET:
                            result = wc.DownloadString(url_string);
                            break;
                        // Here body is a local file path. WebClient appends QueryString to the
                        // address, so a path ending in a.png sends fname=a.png alongside any args.
                        case HttpType.Upload:
                            wc.Headers["Content-Type"] = "application/form-data";
                            wc.QueryString["fname"] = System.IO.Path.GetFileName(body);
                            var file = wc.UploadFile(url_string, body);
                            // UploadFile returns raw bytes, which are decoded as UTF-8 before the
                            // JSON parse below.
                            result = System.Text.Encoding.UTF8.GetString(file);
                            break;
                        // This is not a WebException, so the catch below lets it pass to the
                        // caller unchanged.
                        default:
                            throw new Exception("暂未实现该类型的请求方式");
                    }
                }
            }
            catch (System.Net.WebException exc)
            {
                if (exc.Response != null)
                {
                    // Disposing the error response releases its connection once its body has been
                    // read.
                    using (exc.Response)
                    using (var reader = new System.IO.StreamReader(exc.Response.GetResponseStream()))
                        ex = new System.Exception(reader.ReadToEnd(), exc);
                }
                else ex = exc;
            }
            // The rethrow sits outside the try, so the WebClient has already been disposed.
            if (ex != null) throw ex;

            // The reply must be a JSON object with Code, Message and Data. An empty reply yields
            // null rather than an HttpResult.
            var info = Newtonsoft.Json.JsonConvert.DeserializeObject<HttpResult<T>>(result);
            return info;

        }

        /// <summary>
        /// Same steps as HostPerform, using the awaitable WebClient methods. Because the method is
        /// async, even the missing-secret check surfaces as a faulted task, seen when the result is
        /// awaited.
        /// </summary>
        public static async Task<HttpResult<T>> HostPerformAsync<T>(HttpType type, Foundation.IM im, string action, Dictionary<string, object> args = null, string body = null)
        {
            if (string.IsNullOrEmpty(im.AccessSecret)) throw new Exception("请设置服务端令牌");
            var url_string = im.ServerAddress + action;
            Exception ex = null;
            string result = string.Empty;
            try
            {

                using (var wc = new System.Net.WebClient())
                {
                    wc.Headers.Add("AccessSecret", im.AccessSecret);
                    wc.Headers.Add("AccessKey", im.AccessKey);
                    wc.Headers.Add("Content-Type", "application/json");
                    wc.Encoding = System.Text.Encoding.UTF8;
                    if (args != null)
                    {
                        url_string += "?";
                        foreach (var item in args)
                        {
                            url_string += string.Format("{0}={1}&", item.Key, System.Net.WebUtility.UrlEncode(Convert.ToString(item.Value)));
                        }
                    }
                    switch (type)
                    {
                        case HttpType.POST:
                            result = await wc.UploadStringTaskAsync(url_string, body == null ? string.Empty : body);
                            break;
                        case HttpType.GET:
                            result = await wc.DownloadStringTaskAsync(url_string);
                            break;
                        case HttpType.Upload:
                            wc.Headers["Content-Type"] = "application/form-data";
                            wc.QueryString["fname"] = System.IO.Path.GetFileName(body);
                            var file = await wc.UploadFileTaskAsync(url_string, body);
                            result = System.Text.Encoding.UTF8.GetString(file);
                            break;
                        default:
                            throw new Exception("暂未实现该类型的请求方式");
                    }
                }
            }
            catch (System.Net.WebException exc)
            {
                if (exc.Response != null)
                {
                    using (exc.Response)
                    using (var reader = new System.IO.StreamReader(exc.Response.GetResponseStream()))
                        ex = new System.Exception(reader.ReadToEnd(), exc);
                }
                else ex = exc;
            }
            if (ex != null) throw ex;

            var info = Newtonsoft.Json.JsonConvert.DeserializeObject<HttpResult<T>>(result);
            return info;

        }
    }
}
