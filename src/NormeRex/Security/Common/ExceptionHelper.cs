/*
 * Runs caller code inside try/catch, logs any exception through Logger.Write.Error and then passes
 * it to the handler given at construction instead of letting it propagate. Other overloads add an
 * out success flag and, for functions, a fallback result.
 */
using System;
using NormeRex.Common;


namespace NormeRex.Security.Common
{
    public class ExceptionHelper
    {
        private readonly Action<Exception> myExceptionHandler;

        /// <summary>
        /// initializes new instance of <see cref="ExceptionHelper"/>
        /// </summary>
        /// <param name="exceptionHandler">should not be null</param>
        public ExceptionHelper(Action<Exception> exceptionHandler)
        {
            // A null handler is rejected here so that the catch blocks can call it without a
            // check.
            if (exceptionHandler==null)
                throw new ArgumentNullException(nameof(exceptionHandler));

            myExceptionHandler = exceptionHandler;
        }

        public void Wrap(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Operation failed.", ex);
                myExceptionHandler(ex);
            }
        }

        public void  Wrap(Action action, out bool success)
        {
            try
            {
                action();
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Operation failed.", ex);
                myExceptionHandler(ex);
                // If the handler itself throws, that exception propagates and this assignment is
                // never reached.
                success = false;
            }            
        }

        public T Wrap<T>(Func<T> func, T onExcValue = default(T))
        {
            try
            {
                return func();   
            }
            catch(Exception ex)
            {
                Logger.Write.Error("Operation failed.", ex);
                myExceptionHandler(ex);
            }

            // Reached only after a caught failure: Wrap(() => int.Parse("x"), -1) logs the
            // FormatException, calls the handler and returns -1.
            return onExcValue;
        }

        public T Wrap<T>(Func<T> func, out bool success, T onExcValue = default(T))
        {
            try
            {
                var res = func();
                success = true;
                return res;
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Operation failed.", ex);
                myExceptionHandler(ex);
                success = false;
            }

            return onExcValue;
        }

    }
}
