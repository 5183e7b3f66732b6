/*
 * Immutable bundle that a caller passes to the wizard entry points. IsOpenedFromMaa selects the
 * permission to check, IsMtaPlugin is passed to the context, and Owner becomes the owner of the
 * wizard window.
 */
using System.Windows;


namespace NormeRex.Desktop.QualityControl
{
	public class QualityControlWizardSettings
	{
		private readonly bool _isOpenedFromMaa;
	    private readonly bool _isMtaPlugin;
		private readonly Window _owner;

		public QualityControlWizardSettings ( bool isOpenedFromMaa, bool isMtaPlugin, Window owner )
		{
			_isOpenedFromMaa = isOpenedFromMaa;
            _isMtaPlugin = isMtaPlugin;
			_owner = owner;
		}

		public bool IsOpenedFromMaa => _isOpenedFromMaa;

        public bool IsMtaPlugin => _isMtaPlugin;

	    public Window Owner => _owner;
	}
}
