/*
 * Lets the user confirm a templated destination that names a package's results. The constructor
 * computes the warning flag once, prepares the destination for package naming, and binds the apply
 * command. When the command runs, it asks the destination to validate, and only a non-null path is
 * passed to the package to update its results naming.
 */
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;

namespace ImportWizard
{
	class PackageNamingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly TemplatedDestinationViewModel _destination;
        private readonly bool _shouldDisplayWarning;
        private readonly PackageContent _package;
        private readonly RelayCommand _applyResultsNamingCommand;

        public PackageNamingViewModel(ExportWizardContext context,
            ILicenseFeatures licensing, IQCGateway qualityControl, PackageContent package,
            TemplatedDestinationViewModel destination)
        {
            // The warning needs both the licensed QC feature and an existing quality-control
            // gateway; it is evaluated only here, so later licence or gateway changes are not
            // reflected.
            _shouldDisplayWarning = licensing.HasFeature(Features.QC) && qualityControl.Exists();
            _destination = destination;
            // This goes through the property, so it must stay after the field assignment above or
            // it would dereference null.
            Destination.InitForPackageName();
            _package = package;
            _applyResultsNamingCommand = new RelayCommand(Destination_OnBrowse);
        }

        public TemplatedDestinationViewModel Destination
        {
            get { return _destination; }
        }

        public bool ShouldDisplayWarning
        {
            get { return _shouldDisplayWarning; }
        }

        private PackageContent Package
        {
            get { return _package; }
        }

        public RelayCommand ApplyResultsNamingCommand
        {
            get { return _applyResultsNamingCommand; }
        }

         void Destination_OnBrowse()
        {
            var filePath = Destination.ValidateOnSubmit();
            // A null path means validation did not produce a destination, so the package is left
            // unchanged.
            if (filePath == null)
            { return; }    

            Package.UpdateResultsNaming(filePath);
        }
    }
}
