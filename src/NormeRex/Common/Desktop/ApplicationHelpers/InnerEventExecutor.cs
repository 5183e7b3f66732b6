/*
 * Keeps one list of parameterless handlers that any thread can change and that fires on demand.
 * Subscribing and unsubscribing swap the delegate field in compare-and-swap loops.
 */
using System;
using System.Threading;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{

	public class InnerEventExecutor
	{
		private EventHandler innerEvent;

		public event EventHandler InnerEvent
		{
			add
			{
				EventHandler eventHandler = innerEvent;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					// If another thread replaced the field after it was read, the swap fails and
					// the loop rebuilds from the newer value.
					eventHandler = Interlocked.CompareExchange(ref innerEvent, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = innerEvent;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref innerEvent, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public void Execute()
		{
			// The field is read once, so a concurrent unsubscribe cannot null it between the check
			// and the call.
			EventHandler eventHandler = innerEvent;
			if (eventHandler != null)
			{
				eventHandler(null, EventArgs.Empty);
			}
		}
	}
}
