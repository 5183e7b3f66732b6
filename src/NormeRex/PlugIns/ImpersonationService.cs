/*
 * Declares the contract for running an action or function under a given account. The overloads
 * take no argument, one argument or a delegate with an argument array, and some also take a
 * fallback value of the result type. LogonType lists the logon modes an account can request.
 */
namespace NormeRex.PlugIns
{
	using System;
	using System.Security.Principal;


	public interface IImpersonation
	{
		object Impersonate(ImpersonationAccount account, Delegate d, params object[] args);

		void Impersonate(ImpersonationAccount account, Action action);

		void Impersonate<T>(ImpersonationAccount account, Action<T> action, T arg);

		T Impersonate<T>(ImpersonationAccount account, Func<T> func);

		T Impersonate<T>(ImpersonationAccount account, Func<T> func, T fallbackValue);

		T Impersonate<TArg, T>(ImpersonationAccount account, Func<TArg, T> func, TArg arg);

		T Impersonate<TArg, T>(ImpersonationAccount account, Func<TArg, T> func, TArg arg, T fallbackValue);
	}


	public enum LogonType
	{
		Interactive = 2,
		Network = 3,
		Batch = 4,
		Service = 5,
		NetworkCleartext = 8,
		NewCredentials = 9
	}
}
