/*
 * Wraps a service client resolved from the dependency container so that each call first passes an
 * authentication-state check and then, when the client is a WCF communication object, a
 * channel-state check. Invoke and InvokeVoid run these checks in that order, then execute the
 * caller's delegate through InvokeSafe, which logs and turns any failure into
 * AuthenticationServiceCallException. A failed check either returns a default or throws, depending
 * on the caller's flag. The async variants run the synchronous ones on the thread pool. Invoke
 * also locks on the client instance, so its calls through that client run one at a time.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Common.Exceptions;
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Helpers;

namespace AppInfo
{
    internal class AuthenticatedProxy<TAuthenticationSvc>
    {
        private readonly IDependencyContainer Container = null;
        private readonly IAuthentication Authentication = null;
        private readonly ILog Log = null;

        public AuthenticatedProxy(IDependencyContainer container, IAuthentication authentication)
        {
            Container = container ?? throw new ArgumentNullException("container");
            Authentication = authentication ?? throw new ArgumentNullException("authentication");
            // The client is resolved once here and reused for every call, so all calls through
            // this proxy share one client instance and, for WCF clients, its communication state.
            Client = Container.Resolve<TAuthenticationSvc>();
            Log = Container.Resolve<ILog>();
        }

        public TAuthenticationSvc Client
        {
            get;
        }

        /// <summary>
        /// Offloads the synchronous Invoke to the thread pool; exceptions raised by InvokeSafe
        /// surface when the returned task is awaited.
        /// </summary>
        public async Task<TResult> InvokeAsync<TResult>(Func<TAuthenticationSvc, TResult> func, [CallerMemberName]string methodName = "")
        {
            return await Task.Run(() => Invoke(func, methodName)).ConfigureAwait(false);
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public TResult Invoke<TResult>(Func<TAuthenticationSvc, TResult> func, [CallerMemberName]string methodName = "")
        {
            // Serializes Invoke calls that lock on the same client instance, so concurrent callers
            // don't use it at once.
            lock ((object)Client)
            {
                Log.Trace("Invoke service method `" + methodName + "`", NullExceptionHolder.Value);

                // Invoke always passes false, so an unavailable service yields default(TResult)
                // instead of an exception, for example 0 for int or null for a reference type;
                // failures inside the delegate still throw.
                if (!ValidateState(false))
                {
                    return default;
                }

                if (!ValidateCommunicationObjectState(false))
                {
                    return default;
                }

                TResult result = default;

                // InvokeSafe only takes an Action, so the delegate's return value is captured by
                // assigning the outer local inside the lambda.
                InvokeSafe(() => result = func(Client), methodName);

                return result;
            }
        }

        /// <summary>
        /// Runs InvokeVoid on the thread pool; throwOnFailure decides whether failed state checks
        /// throw or silently skip the call.
        /// </summary>
        public async Task InvokeVoidAsync(Action<TAuthenticationSvc> action, bool throwOnFailure = false, [CallerMemberName]string methodName = "")
        {
            await Task.Run(() => InvokeVoid(action, throwOnFailure, methodName));
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public void InvokeVoid(Action<TAuthenticationSvc> action, bool throwOnFailure = false, [CallerMemberName]string methodName = "")
        {
            Log.Trace("Invoke service method `" + methodName + "`", NullExceptionHolder.Value);

            if (!ValidateState(throwOnFailure))
            {
                return;
            }

            if (!ValidateCommunicationObjectState(throwOnFailure))
            {
                return;
            }

            InvokeSafe(() => action(Client), methodName);
        }

        /// <summary>
        /// Asks the authentication component whether communication is possible; on failure it logs,
        /// then throws or returns false according to throwOnFailure.
        /// </summary>
        private bool ValidateState(bool throwOnFailure)
        {
            if (Authentication.ValidateState())
            {
                return true;
            }

            Log.Trace("Unable to communicate, default value is returned.", NullExceptionHolder.Value);

            if (throwOnFailure)
            {
                throw new AuthenticationServiceCallException("Authentication Synchronization Service is unavailable.");
            }

            return false;
        }

        private bool ValidateCommunicationObjectState(bool throwOnFailure)
        {
            // A client that is not an ICommunicationObject has no channel state to check and is
            // treated as usable.
            ICommunicationObject client = Client as ICommunicationObject;

            if (client == null)
            {
                return true;
            }

            switch (client.State)
            {
                // Faulted, Closing and Closed channels cannot carry a call; Created, Opening and
                // Opened fall through to the default branch and pass.
                case CommunicationState.Faulted:
                case CommunicationState.Closing:
                case CommunicationState.Closed:
                    Log.Debug("Unable to communicate, default value is returned.", NullExceptionHolder.Value);
                    if (throwOnFailure)
                    {
                        Log.Debug("Will throw AuthenticationServiceCallException.", NullExceptionHolder.Value);
                        throw new AuthenticationServiceCallException("Authentication Synchronization Service is unavailable.");
                    }
                    return false;
                default:
                    break;
            }
          
            return true;
        }

        /// <summary>
        /// Runs the delegate and normalizes failures: an AuthenticationServiceCallException is
        /// rethrown with its stack intact, and any other exception is wrapped in one with the
        /// original as inner exception, so callers only need to catch that type.
        /// </summary>
        private void InvokeSafe(Action method, string methodName)
        {
            try
            {
                Log.Trace("Invoking method " + methodName, NullExceptionHolder.Value);

                method();

                Log.Trace("Method " + methodName + " invocation was successful.", NullExceptionHolder.Value);
            }
            catch (AuthenticationServiceCallException)
            {
                Log.Trace("Method " + methodName + " failed.", NullExceptionHolder.Value);
                throw;
            }
            catch (Exception ex)
            {
                Log.Trace("Method " + methodName + " failed.", NullExceptionHolder.Value);
                throw new AuthenticationServiceCallException("Authentication Synchronization Service is unavailable.", ex);
            }
        }
    }
}
