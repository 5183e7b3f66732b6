/*
 * Runs a function on a window's dispatcher thread and returns its result, calling it directly when
 * already on that thread or when the window is null.
 */
using System;
using System.Threading;
using System.Windows;

namespace NormeRex.Common
{
    public static class WindowExtensions
    {
        public static T Invoke<T>(this Window window, Func<T> function)
        {
            if (null == window || window.Dispatcher.Thread == Thread.CurrentThread)
                return function();
            else
                return window.Dispatcher.Invoke(function);
        }
    }
}
