/*
 * Checks the text previews that messages and their bodies give, and the argument checks in the
 * foundation constructors. A message previews only its first body. Each body kind names itself,
 * and the template kinds add their title or text after the label.
 */
using System;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using Xunit;

namespace TorsaNor.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void MessagePreviewIsTheFirstBodysText()
        {
            var message = new Message
            {
                Body = new[]
                {
                    new MessageBodyInformation(MessageType.Image, new ImageMessageBody()),
                    new MessageBodyInformation(MessageType.Text, new TextMessageBody("hello")),
                }
            };
            // The image body comes first, so the preview is its label and the text body after it
            // is ignored.
            Assert.Equal("[图片]", message.ToString());
            // A message with no body array and one with an empty array both preview as an empty
            // string.
            Assert.Equal("", new Message().ToString());
            Assert.Equal("", new Message { Body = new MessageBodyInformation[0] }.ToString());
        }

        [Fact]
        public void BodyPreviewsNameTheirKind()
        {
            Assert.Equal("[表情]", new MessageBodyInformation(MessageType.Face, new FaceMessageBody(3)).ToString());
            Assert.Equal("[文件]", new FileMessageBody { FileName = "a.txt" }.ToString());
            Assert.Equal("[表单消息]：报销", new DictionaryMessageTemplate { Title = "报销" }.ToString());
            Assert.Equal("[图文通知]：新闻", new ImageNotificationTemplate { Text = "新闻" }.ToString());
            Assert.Equal("[卡片消息]：审批", new ActionCardTemplate { Title = "审批" }.ToString());
        }

        [Fact]
        public void BodyInformationRequiresContent()
        {
            Assert.Throws<ArgumentNullException>(() => new MessageBodyInformation(MessageType.Text, null));
        }

        [Fact]
        public void CommandArgumentRequiresTemplateAndArguments()
        {
            // An empty template counts as missing and throws ArgumentNullException rather than
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => new CommandAgentArgument(""));
            Assert.Throws<ArgumentNullException>(() => new CommandAgentArgument("run {0}", null));
            var argument = new CommandAgentArgument("run {0}");
            // With no arguments given, params supplies an empty array, not null.
            Assert.Empty(argument.Arguments);
        }

        [Fact]
        public void DictionaryTemplateReadsWhatWasSet()
        {
            var template = new DictionaryMessageTemplate();
            template["金额"] = "10";
            Assert.Equal("10", template.Data["金额"]);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => template["日期"]);
        }
    }
}
