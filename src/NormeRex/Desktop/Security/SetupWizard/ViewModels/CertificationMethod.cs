/*
 * Immutable view-model item pairing a DataCertificationMethod value with a display name; both are
 * set once in the constructor, exposed read-only, and never raise change notifications.
 */
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.Security.SetupWizard.ViewModels
{
    public class CertificationMethod : ViewModelBase
    {
        private readonly string _name;
        private readonly NormeRex.PlugIns.Interfaces.DataCertificationMethod _dataCertificationMethod;

        public CertificationMethod(NormeRex.PlugIns.Interfaces.DataCertificationMethod dataCertificationMethod, string name)
        {
            _dataCertificationMethod = dataCertificationMethod;
            _name = name;
        }

        public string Name => _name; 
        
        public NormeRex.PlugIns.Interfaces.DataCertificationMethod DataCertificationMethod => _dataCertificationMethod;
    }
}
