/*
 * Builds one erase, one fill and one read-only behavior when the factory is constructed. Create
 * then hands back the shared instance for the requested mode rather than a new object, so every
 * call for the same mode returns the same behavior and its state.
 */
using System;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior {
	public class CanvasBehaviorFactory {
		private readonly IDependencyContainer Container;
		private readonly ICanvasBehavior EraseBehavior;
		private readonly ICanvasBehavior FillBehavior;
		private readonly ICanvasBehavior ReadOnlyBehavior;

		public CanvasBehaviorFactory(IDependencyContainer container) {
			if (container == null) throw new ArgumentNullException(nameof(container));
			Container = container;
			EraseBehavior = new EraseBehavior(container);
			FillBehavior = new FillBehavior(container);
			ReadOnlyBehavior = new ReadOnlyBehavior(container);
		}

		/// <summary>
		/// Any mode other than Erase, Fill or ReadOnly throws ArgumentOutOfRangeException instead
		/// of returning null.
		/// </summary>
		public ICanvasBehavior Create(LayoutEditMode layoutEditMode) {
			switch (layoutEditMode) {
				case LayoutEditMode.Erase:
					return EraseBehavior;
				case LayoutEditMode.Fill:
					return FillBehavior;
				case LayoutEditMode.ReadOnly:
                    return ReadOnlyBehavior;
				default:
					throw new ArgumentOutOfRangeException(nameof(layoutEditMode));
			}
		}
	}
}
