/*
 * Form-style template body whose key/value rows live in Data. The indexer reads and writes Data
 * directly, and ToString builds a preview from the title.
 */
using System.Collections.Generic;

namespace TorsaNor.Foundation.Implementation
{
    /// <summary>
    /// 表单消息
    /// </summary>
    public class DictionaryMessageTemplate : ITemplateBody
    {
        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, while writing adds or overwrites the
        /// entry. If Data is replaced with null, both directions throw.
        /// </summary>
        public string this[string key] { get => Data[key]; set => Data[key] = value; }

        public string TemplateID { get; set; } = "dictionary";

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public Dictionary<string,string> Data { get; set; }=new Dictionary<string, string>();

        public string Remark { get; set; }

        public CommandAgentArgument Command { get; set; }
        public string CommandText { get; set; }

        public override string ToString()
        {
            return "[表单消息]：" + Title;
        }
    }
}
