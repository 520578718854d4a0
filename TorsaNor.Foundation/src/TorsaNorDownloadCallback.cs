namespace TorsaNor.Foundation
{
    /// <summary>
    /// torsaNor文件下载委托
    /// </summary>
    /// <param name="code">状态</param>
    /// <param name="desc">下载状态描述</param>
    /// <param name="current">已下载的大小,字节为单位</param>
    /// <param name="length">总大小</param>
    public delegate void TorsaNorDownloadCallback(int code, string desc,long current,long length);
}
