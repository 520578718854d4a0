/*
 * Contract for executing a command given as a template plus arguments.
 */
namespace TorsaNor.Foundation.Agent
{
    /// <summary>
    /// 执行程序的代理。
    /// </summary>
    public interface ICommandAgent
    {
        void Execution(CommandAgentArgument e);
    }
}
