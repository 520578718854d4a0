/*
 * Tests the to-do plug-in end to end. Two tests start the application for a user through
 * ExtensionTests.Start and the shared server fixture, then resolve ITodo with
 * SystemCommand.GetService. The third test builds its own ServiceCollection and loads the plug-in
 * from its assembly file. Configuration and the service provider are static and shared, so each
 * test sets them up again before use, and the "server" collection keeps these tests from running
 * in parallel.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Agent;
using TorsaNor.FrameWork;
using TorsaNor.FrameWork.WinUI;
using TorsaNor.Template.Todo;
using Xunit;

namespace TorsaNor.Tests
{
    /// <summary>
    /// The to-do plug-in: its loading, its ITodo service and its panel, against the stand-in server.
    /// </summary>
    [Collection("server")]
    public class TodoTests
    {
        /// <summary>
        /// Shared by every test in the "server" collection; xUnit passes it in through the
        /// constructor.
        /// </summary>
        private readonly ImServerFixture server;

        public TodoTests(ImServerFixture server) => this.server = server;

        /// <summary>
        /// Keeps the last command it is given, so a test can check what a row click ran.
        /// </summary>
        private class Agent : ICommandAgent
        {
            public CommandAgentArgument Last;
            public void Execution(CommandAgentArgument e) => Last = e;
        }

        /// <summary>Raises a control's event as a user action would, through its protected On* method.</summary>
        private static void Raise(Control control, string method, EventArgs e) =>
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });

        [Fact]
        public void PanelPagesTheUsersTodosRunsAndCompletesOne()
        {
            var agent = new Agent();
            // Registers the recording agent as the ICommandAgent singleton, so the panel's clicks
            // reach it.
            ExtensionTests.Start(server, "wangwu", s => s.AddSingleton<ICommandAgent>(agent));
            var todo = SystemCommand.GetService<ITodo>();
            // Eleven open to-dos for wangwu. The assert below expects ten rows and two pages, so
            // only ten fit on a page.
            var ids = Enumerable.Range(1, 11).Select(i => todo.Create(new TodoEntity
            { Title = "事项" + i, Content = "请处理", Handler = "wangwu", Command = new CommandAgentArgument("open {0}", i) })).ToArray();

            using (var form = new Form())
            {
                var panel = Configuration.CustomPanels.Single(x => x.Caption == "待办").OnBuildApplicationPanel();
                form.Controls.Add(panel);
                form.Show();
                // Lets the shown form handle pending messages, so the panel is filled before its
                // controls are counted.
                Application.DoEvents();
                var list = panel.Controls[0];
                var pager = panel.Controls.OfType<Template.Todo.PageControl>().Single();
                Assert.Equal((10, 2), (list.Controls.Count, pager.PageCount));

                pager.Refresh();
                // A left click at (45, 15) on the pager leaves a single row, the eleventh to-do,
                // so this point turns to the second page.
                Raise(pager, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 45, 15, 0));
                var row = list.Controls.Cast<Control>().Single();
                Assert.Equal("事项11", row.Controls[0].Text);
                Raise(row.Controls[0], "OnClick", EventArgs.Empty);
                // Clicking the title hands the command stored at creation, its template and its
                // argument, to the agent.
                Assert.Equal(("open {0}", 11L), (agent.Last.Template, agent.Last.Arguments[0]));

                // Clicking the row's link completes that to-do. The list then holds the ten left
                // on one page, and the done list holds only the eleventh.
                Raise(row.Controls.OfType<LinkLabel>().Single(), "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null));
                Assert.Equal((10, 1), (list.Controls.Count, pager.PageCount));
                Assert.Equal(ids[10], todo.GetList(true).Single().Id);
            }
        }

        [Fact]
        public void TodoServiceRefusesMissingFieldsAndCompletesByModelAndKey()
        {
            ExtensionTests.Start(server, "zhaoliu");
            var todo = SystemCommand.GetService<ITodo>();
            // Create refuses an entity missing Title, Content or Handler with a plain Exception
            // whose message names the field.
            Assert.Equal("标题[Title]不能为空！", Assert.Throws<Exception>(() => todo.Create(new TodoEntity { Content = "c", Handler = "zhaoliu" })).Message);
            Assert.Equal("内容[Content]不能为空！", Assert.Throws<Exception>(() => todo.Create(new TodoEntity { Title = "t", Handler = "zhaoliu" })).Message);
            Assert.Equal("处理人[Handler]不能为空！", Assert.Throws<Exception>(() => todo.Create(new TodoEntity { Title = "t", Content = "c" })).Message);

            var id = todo.Create(new TodoEntity { Title = "报销", Content = "审批报销单", Handler = "zhaoliu", Model = "expense", Key = "7" });
            Assert.Equal(id, todo.GetList(false).Single().Id);
            // Completing by model and key moves the to-do from the open list (false) to the done
            // list (true).
            todo.Complete("expense", "7");
            Assert.Empty(todo.GetList(false));
            Assert.Equal(id, todo.GetList(true).Single().Id);
            // A key holding '&' or '=' goes in the query as one value.
            todo.Create(new TodoEntity { Title = "出差", Content = "审批出差单", Handler = "zhaoliu", Model = "trip", Key = "a&b=c" });
            todo.Complete("trip", "a&b=c");
            Assert.Empty(todo.GetList(false));
        }

        [Fact]
        public void PlugInLoadsFromItsFileAndAWrongTypeIsRefused()
        {
            var services = new ServiceCollection();
            // The collection must be set before EnabledApplication registers the plug-in into it.
            // The provider is built only afterwards, so it includes the plug-in's services.
            ServiceCollectionFactory.SetServiceCollection(services);
            var file = typeof(TodoApplication).Assembly.Location;
            services.EnabledApplication(file, "TorsaNor.Template.Todo.TodoApplication");
            ServiceCollectionFactory.SetServiceProvider(services.BuildServiceProvider());

            // The load just done is expected to add the plug-in's panel as the last CustomPanels
            // entry.
            var entry = Configuration.CustomPanels.Last();
            Assert.Equal(("待办", "待办"), (SystemCommand.GetService<IApplication>().Name, entry.Caption));
            Assert.NotNull(entry.Icon);
            Assert.Equal("TodoPanel", entry.OnBuildApplicationPanel().GetType().Name);
            // A type from the same assembly that is not an IApplication is refused with an
            // ArgumentException.
            Assert.Equal("TorsaNor.Template.Todo.Todo 不是有效的IApplication对象",
                Assert.Throws<ArgumentException>(() => services.EnabledApplication(file, "TorsaNor.Template.Todo.Todo")).Message);
        }
    }
}
