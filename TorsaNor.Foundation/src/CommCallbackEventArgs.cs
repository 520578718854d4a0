/*
 * Carries a call's outcome code and description. The generic subclass adds a typed return value,
 * which is set only through its constructor.
 */
namespace TorsaNor.Foundation
{
    public class CommCallbackEventArgs
    {
        public CommCallbackEventArgs(int code, string desc)
        {
            Code = code; Description = desc;
        }

        public int Code { get;}
        public string Description { get; }
        public object Tag { get; }
    }

    public class CommCallbackEventArgs<TResult> : CommCallbackEventArgs
    {
        /// <summary>
        /// Passes code and description to the base constructor and keeps the value exactly as
        /// given.
        /// </summary>
        public CommCallbackEventArgs(int code, string desc, TResult returenValue) : base(code, desc)
        {
            ReturenValue = returenValue;
        }

        /// <summary>
        /// IM的返回值，具体请详见IM的描述。
        /// </summary>
        public TResult ReturenValue { get; }
    }
}
