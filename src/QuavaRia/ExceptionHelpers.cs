using System.Diagnostics;

namespace QuavaRia
{
    public static class ExceptionHelpers
    {
        /// <summary>
        /// Asserts the condition (debug builds) and throws a JalraliaException with the message when it does not hold.
        /// </summary>
        public static void AssertAndThrow(bool condition, string message)
        {
            Debug.Assert(condition, message);
            if (!condition)
            {
                throw new JalraliaException(message);
            }
        }
    }
}
