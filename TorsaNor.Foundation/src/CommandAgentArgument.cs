/*
 * Holds a command template and its arguments. Construction rejects a null or empty template and a
 * null argument array.
 */
using System;

namespace TorsaNor.Foundation
{
    public class CommandAgentArgument
    {
        public CommandAgentArgument(string template, params object[] arguments)
        {
            if (string.IsNullOrEmpty(template))
                throw new ArgumentNullException("template");
            Template = template;
            // An empty params list is accepted.
            Arguments = arguments ?? throw new ArgumentNullException("arguments");
        }

        public string Template { get;}
        public object[] Arguments { get; }
    }
}
