using System;

using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
	/// <summary>
	/// The base of event implementations that use <see cref="Commit"/> method to finalize the event's procedure.
	/// </summary>
	public abstract class EventBaseWithIn<T> : EventBase, ITransaction
		where T : IScriptIn
	{
		/// <summary>
		/// Stays at its default value until a derived class assigns it through the protected
		/// setter. Readers must allow for it being unset.
		/// </summary>
		private T _scriptIn;

		/// <summary>
		/// Provides data of the event when the <see cref="Commit"/> method is called.
		/// </summary>
		public T In
		{
			get { return _scriptIn; }
			protected set { _scriptIn = value; }
		}

		/// <summary>
		/// Instantiates a new <see cref="EventBaseWithIn{T}"/> instance.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="parameters"/> is <c>null</c>.</exception>
		protected EventBaseWithIn(EventParametersBase parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Commits the event's data (<see cref="In"/>) once the script has run; nothing is committed while it is unset.
		/// </summary>
		public void Commit()
		{
			In?.Commit();
		}
	}
}
