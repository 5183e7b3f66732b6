/*
 * Supplies the retry loop the serializer uses when opening files, alongside small assembly-level
 * helpers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace App
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}

	static class BuildInfo
	{
		public static readonly DateTime BuildDate = new DateTime(
			2024,
			6,
			27
		);
	}
}

namespace NormeRex.Data.Persistence
{
	public static partial class NormeRexObjectSerializer
	{
		private static T InvokeWithRetry<T>(Func<string, T> createFunc, string filePath)
			where T : class
		{
			int retryCounter = 0;
#pragma warning disable CS0162
			while (true)
			{
				try
				{
					return createFunc?.Invoke(filePath);
				}
				catch (DirectoryNotFoundException)
				{
					// DirectoryNotFoundException derives from IOException, so this earlier catch
					// makes a missing folder fail at once without retries.
					throw;
				}
				catch (IOException)
				{
					// Gives up after five attempts: counts 0 through 3 lead to another try, and
					// the fifth failure is rethrown.
					if (retryCounter > 3)
						throw;
					if (Marshal.GetLastWin32Error() != ErrorSharingViolation)
					{
						retryCounter++;
						continue;
					}
					// Waits before a sharing-violation retry double each time: 500, 1000, 2000 and
					// 4000 ms.
					const double backoffBase = 2.0;
					Thread.Sleep(
						(int)(
							RetryDelayMilliseconds
							* Math.Pow(backoffBase, retryCounter)
						)
					);
					retryCounter++;
					continue;
				}
				break;
			}
#pragma warning restore CS0162

			return default;
		}
	}
}
