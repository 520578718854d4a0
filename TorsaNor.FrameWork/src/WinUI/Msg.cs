/*
 * Generic wrapper that pairs a source message with a display status and error text. The covariant
 * IMsg<T> lets callers read Source as its specific type.
 */
using TorsaNor.FrameWork;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{ 
    interface IMsg<out T> : IMsg where T:IMessage
    {
        new T Source { get; }
    }

    internal class Msg<T> : IMsg<T> where  T:IMessage
    {
        public Msg(T source)
        {
            Source = source;
        }

        public T Source { get; set; }

        IMessage IMsg.Source
        {
            get => Source;
            // Setting Source through IMsg casts the value, so a message of another type throws
            // InvalidCastException.
            set => Source = (T) value;
        }

        public MessageStatus Status { get; set; }
        public string Error { get; set; }

        public override string ToString()
        {
            return Source.ToString();
        }
    }
}
