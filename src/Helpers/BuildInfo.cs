/*
 * Holds a fixed build date, and adds an extension that retries an action with doubling pauses
 * until one attempt succeeds.
 */
using System;

namespace Helpers {
    internal static class BuildInfo {
        public static readonly DateTime BuildDate = new DateTime(0x7e8, 6, 0x1b);
    }
}

namespace NormeRex
{
    public static class ActionExtensions
    {
        public static void RepeatForSuccess(this Action action, int times = 3) {
            if (action == null) {
                throw new ArgumentNullException("action");
            }

            if (times < 1) {
                throw new ArgumentException("times");
            }

            for (int i = 0; i < times; i++) {
                try {
                    action();
                    break;

                } catch (Exception) {
                    if (i < times - 1) {
                        // For example, with times = 3, the first failure sleeps 100 ms and the
                        // second sleeps 200 ms. The third failure rethrows the exception.
                        System.Threading.Thread.Sleep(100 * (int)Math.Pow(2, i));
                    } else { 
                        throw;
                    }
                }
            }
        }
    }
}
