namespace TorsaNor.Template.Todo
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
