using System.Diagnostics;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Agent;

namespace TorsaNor.Start
{
    /// <summary>
    /// Runs a card's or to-do's command: its Template filled with its Arguments, as a process.
    /// </summary>
    class CommandAgent : ICommandAgent
    {
        public void Execution(CommandAgentArgument e)
        {
            string command = string.Format(e.Template, e.Arguments).Trim();
            // The program is the first word, or the quoted path the command starts with; the rest are its arguments.
            int split = command.StartsWith("\"") ? command.IndexOf('"', 1) + 1 : command.IndexOf(' ');
            if (split <= 0) split = command.Length;
            Process.Start(command.Substring(0, split).Trim('"'), command.Substring(split).Trim());
        }
    }
}
