/*
 * Runs lock and unlock steps on a window's dispatcher, with an optional storyboard for each, and
 * one operation at a time. Every operation waits for a shared gate event and closes it on entry.
 * It opens the gate again when it finishes. Locking with a storyboard finishes only after the
 * storyboard's Completed handler signals a second event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{

	public class MainWindowAnimationManager
	{
		private readonly Dispatcher dispatcher;

		private readonly Storyboard lockAnimation;

		private readonly Action lockInstructions;

		private readonly Storyboard unlockAnimation;

		private readonly Action unlockInstructions;

		/// <summary>
		/// Reset before the lock storyboard begins and set from a pool thread once Completed fires.
		/// LockWindow's background wait blocks on it.
		/// </summary>
		private readonly ManualResetEvent waitForAnimationFinishedMRE = new ManualResetEvent(false);

		/// <summary>
		/// Starts signaled so the first Lock or Unlock call proceeds at once.
		/// </summary>
		private readonly ManualResetEvent waitForAnimationCompleteMRE = new ManualResetEvent(true);

		public MainWindowAnimationManager(Dispatcher dispatcher, Storyboard lockAnimation, Action lockInstructions, Storyboard unlockAnimation, Action unlockInstructions)
		{
			Dispatcher dispatcher2 = dispatcher;
			if (dispatcher2 == null)
			{
				throw new ArgumentNullException("dispatcher");
			}
			this.dispatcher = dispatcher2;
			this.lockAnimation = lockAnimation;
			Storyboard storyboard = this.lockAnimation;
			if (storyboard != null)
			{
				storyboard.Completed += LockAnimation_Completed;
			}
			this.lockInstructions = lockInstructions;
			this.unlockAnimation = unlockAnimation;
			this.unlockInstructions = unlockInstructions;
		}

		private void LockAnimation_Completed(object sender, EventArgs e)
		{
			// The event is signaled from a pool thread after a 1 ms pause, not inside the
			// Completed callback itself.
			bool flag = ThreadPool.QueueUserWorkItem(delegate
			{
				Thread.Sleep(1);
				bool flag2 = waitForAnimationFinishedMRE.Set();
			});
		}

		/// <summary>
		/// Checks the event without blocking. If it is unset, a thread-pool thread blocks until it
		/// is set, and then the check repeats. It returns true once the event is signaled.
		/// </summary>
		private static async Task<bool> WaitOffCallingThread(ManualResetEvent resetEvent)
		{
			while (!resetEvent.WaitOne(0))
			{
				await Task.Run(() => resetEvent.WaitOne());
			}
			return true;
		}

		public async Task<object> LockWindow(string message)
		{
			TaskCompletionSource<object> taskCompletion = new TaskCompletionSource<object>();
			ManualResetEvent comokResetEvent = waitForAnimationCompleteMRE;
			// Waits off the calling thread until the previous operation has finished.
			bool flag = await WaitOffCallingThread(comokResetEvent);
			comokResetEvent = waitForAnimationCompleteMRE;
			flag = comokResetEvent.Reset();
			if (lockAnimation == null)
			{
				// Without a storyboard, the instructions run synchronously and the task completes
				// at once.
				DispatcherAction(lockInstructions);
				taskCompletion.SetResult(true);
				flag = waitForAnimationCompleteMRE.Set();
			}
			else
			{
				ManualResetEvent comokResetEvent2 = waitForAnimationFinishedMRE;
				flag = comokResetEvent2.Reset();
				NormeRex.Common.Desktop.ApplicationHelpers.MainWindowAnimationManager mainWindowAnimationManager = this;
				Action action = lockAnimation.Begin;
				mainWindowAnimationManager.DispatcherAction(action);
				DispatcherAction(lockInstructions);
				// The pool thread blocks until the lock storyboard completes, then reopens the
				// gate and completes the returned task. So the caller resumes only after the
				// animation ends.
				flag = ThreadPool.QueueUserWorkItem(delegate
				{
					bool flag2 = waitForAnimationFinishedMRE.WaitOne();
					flag2 = waitForAnimationCompleteMRE.Set();
					taskCompletion.SetResult(true);
				});
			}
			return await taskCompletion.Task;
		}

		public async Task<object> UnlockWindow()
		{
			TaskCompletionSource<object> taskCompletion = new TaskCompletionSource<object>();
			ManualResetEvent comokResetEvent = waitForAnimationCompleteMRE;
			bool flag = await WaitOffCallingThread(comokResetEvent);
			comokResetEvent = waitForAnimationCompleteMRE;
			flag = comokResetEvent.Reset();
			// The unlock storyboard is only started. The gate reopens without waiting for it to
			// finish.
			if (unlockAnimation != null)
			{
				DispatcherAction(unlockAnimation.Begin);
			}
			DispatcherAction(unlockInstructions);
			taskCompletion.SetResult(true);
			flag = waitForAnimationCompleteMRE.Set();
			return await taskCompletion.Task;
		}

		/// <summary>
		/// Runs inline on the dispatcher's thread and otherwise blocks on a synchronous Invoke at
		/// Send priority. Null actions are skipped.
		/// </summary>
		private void DispatcherAction(Action action)
		{
			if (action != null)
			{
				if (dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					dispatcher.Invoke(action, DispatcherPriority.Send);
				}
			}
		}
	}
}
