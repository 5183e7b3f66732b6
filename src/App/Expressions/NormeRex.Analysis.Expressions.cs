namespace App.Expressions
{
	class LayoutFunction : ExpressionFunctionBase2
	{
		public LayoutFunction(NormeRex.PlugIns.Expressions.IFunctionContext context) : base(context)
		{
		}
		/// <summary>
		/// The compiler fills callerName with the calling member's name, which is passed to
		/// RequireLayout, so callers need not supply it.
		/// </summary>
		public NormeRex.Data.Layout.LayoutDetails.Layout GetLayout([System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
		{
			RequireLayout(callerName);
			return Layout;
		}
		/// <summary>
		/// containerNumber is one-based and is checked by ValidateContainerIndex before the lookup.
		/// </summary>
		public NormeRex.Data.Layout.LayoutDetails.Container GetContainer(int containerNumber, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
		{
			RequireLayout(callerName);
			int n = ValidateContainerIndex(containerNumber);
			// Subtracting one converts to a zero-based index, so container number 1 is looked up
			// at index 0.
			return NormeRex.Data.Layout.LayoutDetailsExtensions.GetCorrespondingContainer(Layout, containerNumber - 1);
		}
	}
}
