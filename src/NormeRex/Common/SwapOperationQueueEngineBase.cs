/*
 * Runs the delegate in _operation with the arguments given to EnqueueBase, without nesting. A call
 * made while a run is in progress only replaces the pending arguments, and the running loop then
 * executes once more with the latest set. Exceptions from every run are collected and thrown
 * together after the loop ends.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Common
{
    public class SwapOperationQueueEngineBase
    {
        private bool processing = false;
        protected Delegate _operation;
        private object[] parameters;
        private object[] newParameters;

        protected void EnqueueBase(params object[] args)
        {
            newParameters = args;

            List<Exception> exceptions = new List<Exception>();
            // A reentrant call stops here once it has stored its arguments.
            if (processing)
                return;

            processing = true;
            do
            {
                parameters = newParameters;
                newParameters = null;
                TryExecuteOperation(exceptions, parameters);
            }
            while (newParameters != null);

            newParameters = null;
            parameters = null;
            processing = false;

            if (exceptions.Count > 0)
                throw new AggregateException("SwapOperationQueueEngine failed to execute operation.", exceptions);
        }

        protected void TryExecuteOperation(List<Exception> exceptions, params object[] args)
        {
            try
            {
                _operation.DynamicInvoke(args);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }
    }
}
