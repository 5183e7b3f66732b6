/*
 * Read-only state and commands for an overview: display content (name, description, logo, video
 * link), permission and visibility flags, protocol and common resource reference lists, and
 * commands for editing, help and PDF viewing. Only getters are declared, so any change must come
 * through the implementing class.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls
{
    public interface IOverviewModel
    {
        bool CanPerformAtLeastOneOperation { get; }
        bool CanEditOverview { get; }
        bool CanEditReferences { get; }
        ImageSource LogoImage { get; }
        string DisplayName { get; }
        string VideoDesktop { get; }
        string Description { get; }
        bool IsHelpInformationLinkVisible { get; }
        bool HasPdfLink { get; }
        bool IsEnabledResourceReferences { get; }
        IEnumerable<ResourceReferencesReference> ProtocolResourceReferences { get; }
        IEnumerable<ResourceReferencesReference> CommonResourceReferences { get; }

        ICommand OpenOverviewEditorCommand { get; }
        ICommand OpenResourceReferenceEditorCommand { get; }
        ICommand RequestHelpNavigateCommand { get; }
        ICommand ViewPdfCommand { get; }
    }
}
