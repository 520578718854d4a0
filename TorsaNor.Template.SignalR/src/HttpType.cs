namespace TorsaNor.Template.SignalR
{
    /// <summary>
    /// 请求方式
    /// </summary>
    public enum HttpType
    {
        GET,
        POST,
        Upload,
    }
}
