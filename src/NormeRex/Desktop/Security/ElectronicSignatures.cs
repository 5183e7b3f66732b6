/*
 * Stores whether electronic signatures are enabled and whether a signature requires its signer to
 * remain valid; the two flags are independent.
 */
namespace NormeRex.Desktop.Security
{
	public class ElectronicSignatures : CloneableConfigurationBase<ElectronicSignatures>
    {
        private bool enabled;
        private bool signatureRequiresSignerToRemainValid;

        internal ElectronicSignatures()
		{
		}

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }
        public bool SignatureRequiresSignerToRemainValid
        {
            get { return this.signatureRequiresSignerToRemainValid; }
            set { this.signatureRequiresSignerToRemainValid = value; }
        }

        /// <summary>
        /// Both flags are copied together, so a clone keeps the same signature rules as its source.
        /// </summary>
        protected override void CopyToPrivate(ElectronicSignatures target)
        {
            target.Enabled = this.Enabled;
            target.SignatureRequiresSignerToRemainValid = this.SignatureRequiresSignerToRemainValid;
        }
    }
}
