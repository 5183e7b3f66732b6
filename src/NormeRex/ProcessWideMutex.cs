namespace NormeRex
{
	using System;
	using System.Threading;

	/// <summary>
	/// A named mutex held from construction to Dispose, so that one caller at a time (across
	/// processes) works on what the name stands for. A timeout of -1 waits without end.
	/// </summary>
	public sealed class ProcessWideMutex : IDisposable
	{
		private readonly Mutex _mutex;
		private bool _owned;

		public ProcessWideMutex(int millisecondsTimeout, string name)
		{
			_mutex = new Mutex(false, name);
			try
			{
				_owned = _mutex.WaitOne(millisecondsTimeout);
			}
			catch (AbandonedMutexException)
			{
				// The former owner ended without releasing it; the wait still acquired it.
				_owned = true;
			}

			if (!_owned)
			{
				_mutex.Dispose();
				throw new TimeoutException($"The mutex '{name}' could not be acquired in {millisecondsTimeout} ms.");
			}
		}

		public void Dispose()
		{
			if (_owned)
			{
				_owned = false;
				_mutex.ReleaseMutex();
				_mutex.Dispose();
			}
		}
	}
}
