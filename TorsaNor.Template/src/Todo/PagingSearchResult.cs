namespace TorsaNor.Template.Todo
{
    /// <summary>
    /// Server-side paging reply; PageCount is meant to go to PageControl.PageCount.
    /// </summary>
    class PagingSearchResult
    {
        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalCount { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public TodoEntity[] Data { get; set; }
    }
}
