/*
 * Holds a primary and a secondary administrator name and exposes them as a sequence; clones copy
 * both names.
 */
using System.Collections.Generic;
using NormeRex.Security.Data.Helpers;

namespace NormeRex.Desktop.Security
{
	public class Administrators : CloneableConfigurationBase<Administrators>
    {
        private string primary;
        private string secondary;

        internal Administrators()
		{
		}

        public string Primary
        {
            get { return this.primary; }
            set { this.primary = value; }
        }
        public string Secondary
        {
            get { return this.secondary; }
            set { this.secondary = value; }
        }

        /// <summary>
        /// Yields Primary first, then Secondary, each only when its E() call returns false, so the
        /// sequence can hold zero, one or two names.
        /// </summary>
        public IEnumerable<string> GetAdministrators()
        {
            if (!this.Primary.E())
                yield return this.Primary;
            if (!this.Secondary.E())
                yield return this.Secondary;
        }

        protected override void CopyToPrivate(Administrators target)
        {
            target.Primary = this.Primary;
            target.Secondary = this.Secondary;
        }
    }
}
