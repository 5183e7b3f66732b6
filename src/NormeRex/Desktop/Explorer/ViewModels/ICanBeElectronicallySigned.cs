/*
 * Contract for view models that expose electronic-signature settings, package signing state,
 * approval status and a MvvmLight command for signing.
 */
using GalaSoft.MvvmLight.Command;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public interface ICanBeElectronicallySigned
    {
        bool UseElectronicSignatures { get; }
        bool IsPackageSigned { get; }
        string ApprovalStatus { get; }
        RelayCommand SignCommand { get; }
    }
}
