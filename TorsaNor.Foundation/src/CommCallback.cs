/*
 * Callback delegates that receive a result code and description, optionally with a typed value.
 */
namespace TorsaNor.Foundation
{
    public delegate void CommCallback(CommCallbackEventArgs args);

    public delegate void CommCallback<TResult>(CommCallbackEventArgs<TResult> args);
}
