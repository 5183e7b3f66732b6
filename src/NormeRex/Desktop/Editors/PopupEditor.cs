/*
 * Casts the bound source and external context to the types a subclass names and calls OnBind after
 * each Bind.
 */
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
	public abstract class PopupEditor<TBindingSource, TContext> : PopupEditorBase
		where TBindingSource : class, IBindingSourceBase where TContext : class, IExternalContext
	{
		protected PopupEditor()
		{
		}

		/// <summary>
		/// Hides the base Context of type IExternalContext; it is null when the context passed in
		/// is not a TContext.
		/// </summary>
		protected TContext Context { get; set; }
		protected TBindingSource BindingSource { get; private set; }

		public override void Bind(IBindingSourceBase source)
		{
			BindingSource = source as TBindingSource;
			OnBind();
		}

		protected virtual void OnBind()
		{
		}

		public override void ClearBinding()
		{
			BindingSource = null;
		}

		public override void SetExternalContext(IExternalContext context)
		{
			base.SetExternalContext(context);

			Context = context as TContext;
		}
	}
}
