/*
 * Base for configuration sections that copy their values onto another instance, with typed and
 * untyped entry points that both end in the subclass's CopyToPrivate.
 */
using Metadata;

namespace NormeRex.Desktop.Security
{
    public abstract class CloneableConfigurationBase<TTarget> : ITypedCopyable<TTarget>, ICopyable
    {
        protected abstract void CopyToPrivate(TTarget target);

		protected CloneableConfigurationBase()
		{
		}
        public void CopyTo(TTarget target)
        {
            if(target == null)
                throw new System.ArgumentNullException(nameof(target));

            // Without an Equals override, this is reference equality, so copying an instance onto
            // itself does nothing.
            if(this.Equals(target))
                return;

            this.CopyToPrivate(target);
        }
        public void CopyTo(object target)
        {
            // A null or mismatched target fails this test and returns without error, unlike the
            // typed overload, which throws on null.
            if(!(target is TTarget))
                return;

            this.CopyTo((TTarget)target);
        }
    }
}
