/*
 * One department row read from JSON ("deptID", "name", "parentID"). Children is skipped by the
 * serializer, so after deserialization the hierarchy exists only through ParentID.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorsaNor.Template.SignalR
{
    public class DepartmentItemEntity : TorsaNor.Foundation.IDepartmentItem
    {
        [JsonProperty("deptID")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonIgnore]
        public IEnumerable<Foundation.IDepartmentItem> Children { get; set; }
        [JsonProperty("parentID")]
        public string ParentID { get; set; }
    }
}
