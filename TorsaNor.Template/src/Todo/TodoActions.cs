/*
 * Implements the to-do operations over HTTP. Each method builds query arguments or a JSON body and
 * calls HttpHelper.HostPerform, so the host and keys come from the configuration service. Server
 * errors reach the caller as exceptions from HostPerform, and the reply's Code is not checked.
 */
using Newtonsoft.Json;
using TorsaNor.FrameWork;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using TorsaNor.Template.Properties;
using TorsaNor.Template.Todo;
using System;
using System.Collections.Generic;

namespace TorsaNor.Template.Todo
{
    public class TodoActions : ITodo
    {
        /// <summary>
        /// 事项完成
        /// </summary>
        /// <param name="id"></param>
        public void Complete(string id)
        {
            // Sent as "?Id=...&" on a POST with an empty body, and the reply is discarded.
            var args = new System.Collections.Generic.Dictionary<string, object>();
            args.Add("Id", id);
            HttpHelper.HostPerform<object>(HttpType.POST, "/api/ToDo/Complete", args);
        }

        /// <summary>
        /// 事项完成
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public void Complete(string model, string key)
        {
            // Same endpoint as Complete(id), but the item is named by its model and key query
            // arguments instead.
            var args = new System.Collections.Generic.Dictionary<string, object>
            {
                { "key",key },
                { "model",model }
            };
            HttpHelper.HostPerform<object>(HttpType.POST, "/api/ToDo/Complete", args);
        }

        /// <summary>
        /// 创建事项
        /// </summary>
        /// <param name="todo"></param>
        /// <returns></returns>
        public string Create(TodoEntity todo)
        {
            string msg = null;
            // Fields are checked in order and only the first missing one is reported; for example,
            // an empty Title and Handler give the Title message. Sponsor is not checked.
            if (string.IsNullOrEmpty(todo.Title))
                msg = "标题[Title]不能为空！";
            else if (string.IsNullOrEmpty(todo.Content))
                msg = "内容[Content]不能为空！";
            else if (string.IsNullOrEmpty(todo.Handler))
                msg = "处理人[Handler]不能为空！";

            if (!string.IsNullOrEmpty(msg))
                throw new Exception(msg);


            // The whole entity goes as the JSON body, with no query arguments.
            string param = JsonConvert.SerializeObject(todo);
            HttpResult<string> result = HttpHelper.HostPerform<string>(HttpType.POST, "/api/ToDo/Create", null, param);
            return result.Data;
        }

        /// <summary>
        /// 获取事项列表
        /// </summary>
        /// <param name="complete">是否已完成</param>
        /// <returns></returns>
        public TodoEntity[] GetList(bool complete)
        {
            var args = new System.Collections.Generic.Dictionary<string, object>();
            args["user_id"] = IMApp.Instance.UserID;
            // Convert.ToString in HostPerform renders the flag as "True" or "False", giving a
            // query such as "?user_id=...&complete=False&".
            args["complete"] = complete;
            HttpResult<TodoEntity[]> result = HttpHelper.HostPerform<TodoEntity[]>(HttpType.POST, "/api/ToDo/get_todo", args);
            return result.Data;
        }
    }
}
