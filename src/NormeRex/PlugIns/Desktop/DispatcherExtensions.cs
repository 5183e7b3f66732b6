/*
 * Extension methods that forward to the IDispatcher Invoke and BeginInvoke members, always at
 * Normal priority, so callers pass only a delegate and its argument. Overloads that return a value
 * cast the dispatcher's object or Task back to the caller's type. Overloads without a
 * dispatcherObject pass null for it.
 */
using System;
using System.Threading.Tasks;

namespace NormeRex.PlugIns.Desktop
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Single priority for every call in this class; changing it changes all of them.
        /// </summary>
        static Priority Priority => Priority.Normal;

        public static void Invoke(this IDispatcher dispatcher, Action action) =>
            dispatcher.Invoke(Priority, action);

        public static void Invoke<T>(this IDispatcher dispatcher, Action<T> action, T arg) =>
            dispatcher.Invoke(Priority, action, arg);

        /// <summary>
        /// The cast expects the dispatcher to hand back the delegate's return value as an object;
        /// any other type throws InvalidCastException.
        /// </summary>
        public static TResult Invoke<TResult>(this IDispatcher dispatcher, object dispatcherObject, Func<TResult> func) =>
            (TResult)dispatcher.Invoke(dispatcherObject, Priority, func);

        /// <summary>
        /// default is null here, so this reaches the dispatcherObject overload with no target
        /// object.
        /// </summary>
        public static TResult Invoke<TResult>(this IDispatcher dispatcher, Func<TResult> func) =>
            dispatcher.Invoke<TResult>(default, func);

        public static TResult Invoke<T, TResult>(this IDispatcher dispatcher, object dispatcherObject, Func<T, TResult> func, T arg) =>
            (TResult)dispatcher.Invoke(dispatcherObject, Priority, func, arg);

        public static TResult Invoke<T, TResult>(this IDispatcher dispatcher, Func<T, TResult> func, T arg) =>
            dispatcher.Invoke<T, TResult>(default, func, arg);

        public static Task BeginInvoke(this IDispatcher dispatcher, Action action) =>
            dispatcher.BeginInvoke(Priority, action);

        public static Task BeginInvoke<T>(this IDispatcher dispatcher, Action<T> action, T arg) =>
            dispatcher.BeginInvoke(Priority, action, arg);

        /// <summary>
        /// The dispatcher must return a Task&lt;TResult&gt; for a Func&lt;TResult&gt;, or the cast
        /// throws.
        /// </summary>
        public static Task<TResult> BeginInvoke<TResult>(this IDispatcher dispatcher, Func<TResult> func) =>
            (Task<TResult>)dispatcher.BeginInvoke(Priority, func);

        /// <summary>
        /// Unlike the overload above, this expects a Task&lt;object&gt;, awaits it and casts only
        /// the final value to TResult.
        /// </summary>
        public static async Task<TResult> BeginInvoke<T, TResult>(this IDispatcher dispatcher, Func<T, TResult> func, T arg)
        {
            var task = (Task<object>)dispatcher.BeginInvoke(null, Priority, func, arg);

            var result = await task;

            return (TResult)result;
        }
    }
}
