using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using NormeRex.Impersonation;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Impersonation
{
	/// <summary>
	/// Runs code as another Windows account through LogonUser and WindowsIdentity.Impersonate; an empty
	/// account runs the code as the current user.
	/// </summary>
	public class NativeImpersonation : IImpersonation
	{
		private const int LOGON32_PROVIDER_DEFAULT = 0;
		private const int LOGON32_PROVIDER_WINNT50 = 3;

		public object Impersonate(ImpersonationAccount account, Delegate d, params object[] args)
		{
			return Run(account, () => d.DynamicInvoke(args));
		}

		public void Impersonate(ImpersonationAccount account, Action action)
		{
			Run<object>(account, () => { action(); return null; });
		}

		public void Impersonate<T>(ImpersonationAccount account, Action<T> action, T arg)
		{
			Run<object>(account, () => { action(arg); return null; });
		}

		public T Impersonate<T>(ImpersonationAccount account, Func<T> func)
		{
			return Run(account, func);
		}

		public T Impersonate<T>(ImpersonationAccount account, Func<T> func, T fallbackValue)
		{
			try
			{
				return Run(account, func);
			}
			catch (Exception)
			{
				return fallbackValue;
			}
		}

		public T Impersonate<TArg, T>(ImpersonationAccount account, Func<TArg, T> func, TArg arg)
		{
			return Run(account, () => func(arg));
		}

		public T Impersonate<TArg, T>(ImpersonationAccount account, Func<TArg, T> func, TArg arg, T fallbackValue)
		{
			return Impersonate(account, () => func(arg), fallbackValue);
		}

		private static T Run<T>(ImpersonationAccount account, Func<T> func)
		{
			if (account == null || account.IsEmpty) return func();

			if (!LogOn(account, out IntPtr token)) throw new Win32Exception(Marshal.GetLastWin32Error());

			try
			{
				using (WindowsImpersonationContext context = WindowsIdentity.Impersonate(token))
				{
					try
					{
						return func();
					}
					finally
					{
						context.Undo();
					}
				}
			}
			finally
			{
				CloseHandle(token);
			}
		}

		private static bool LogOn(ImpersonationAccount account, out IntPtr token)
		{
			token = IntPtr.Zero;
			// New credentials are only used for outbound connections and need the WinNT50 provider.
			int provider = account.LogonType == LogonType.NewCredentials ? LOGON32_PROVIDER_WINNT50 : LOGON32_PROVIDER_DEFAULT;
			return LogonUser(account.UserName, account.Domain, account.Password, (int)account.LogonType, provider, ref token);
		}

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr handle);
	}
}
