/*
 * File message body whose properties are all set independently. ToString returns a fixed file
 * placeholder whatever the name or size.
 */
namespace TorsaNor.Foundation.Implementation
{
    public class FileMessageBody : IFileMessageBody
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string Url { get; set; }


        public override string ToString()
        {
            return "[文件]";
        }
    }
}
