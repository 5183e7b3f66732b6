/*
 * Presents and edits a protocol's overview: its display name, formatted description, protocol and
 * common resource references, video link, logo and PDF link. The constructor refreshes the
 * OverviewSection model from the open package and the DataHub, then copies its values into
 * notifying properties that the view binds to. The edit commands open modal dialogs and, once the
 * user accepts, write the changes back to the DataHub or the common reference store before raising
 * a data-changed event. Edit permissions are read once at construction, and the help link and the
 * editing controls depend on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Analysis.Views;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Notifications;
using System.IO;
using System.Windows.Media.Imaging;
using NormeRex.Common.Desktop.ApplicationHelpers;
namespace ImportWizard
{
    /// <summary>
    /// View model for the overview section; it is also the provider of its OverviewSection model
    /// and a config section.
    /// </summary>
    internal class OverviewViewModel : AnalysisSection, IModelProvider<OverviewSection>, IConfigSection, NormeRex.Desktop.Controls.IOverviewModel
    {
        string name;
        System.Collections.Generic.IEnumerable<NormeRex.Data.Xml.ResourceReferencesReference> protocolResourceReferences;
        System.Collections.Generic.IEnumerable<NormeRex.Data.Xml.ResourceReferencesReference> commonResourceReferences;
        string[] sourceDescription;
        /// <summary>
        /// Backing value for VideoDesktop; assigning this field directly bypasses the property's
        /// change notification.
        /// </summary>
        public string VideoWebLinkValue;
        System.Windows.Media.ImageSource logoImage;
        /// <summary>
        /// Holds exactly two keys, EditOverview and EditReferences, so the indexers in
        /// CanEditOverview and CanEditReferences always find their key. The values are fixed when
        /// the view model is built.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<NormeRex.Desktop.Security.Operation, bool> canEditOperations;
        string pdfLink;
        readonly OverviewSection model;
        readonly System.Windows.Input.ICommand viewPdfCommand;
        readonly System.Windows.Input.ICommand openOverviewEditorCommand;
        readonly System.Windows.Input.ICommand openResourceReferenceEditorCommand;
        readonly GalaSoft.MvvmLight.Command.RelayCommand<string> requestNavigateCommand;
        readonly System.Windows.Input.ICommand requestHelpNavigateCommand;
        public OverviewViewModel(NormeRex.PlugIns.IDependencyContainer container, OverviewSection model) : base(container, model)
        {
            OverviewSection 
                overviewSection = model;
            if (model == null)
            {
                throw new System.ArgumentNullException("model");
            }
            this.model = overviewSection;
            // Runs before the model's values are copied below, so the copied name, overview and
            // references reflect the current protocol and the common reference store.
            RefreshModel();
            viewPdfCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ViewPdf, CanViewPdf);
            openOverviewEditorCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OpenOverviewEditor);
            openResourceReferenceEditorCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OpenResourceReferenceEditor);
            requestNavigateCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(RequestNavigate);
            requestHelpNavigateCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(RequestHelpNavigate);
            canEditOperations = new System.Collections.Generic.Dictionary<NormeRex.Desktop.Security.Operation, bool>()
            {
                {
                    NormeRex.Desktop.Security.Operations.EditOverview, 
                    EnhancedSecurity.CanPerformOperation(
                        NormeRex.Desktop.Security.Operations.EditOverview, 
                        false, 
                        false)
                },
                {
                    NormeRex.Desktop.Security.Operations.EditReferences, 
                    EnhancedSecurity.CanPerformOperation(
                        NormeRex.Desktop.Security.Operations.EditReferences, 
                        false, 
                        false)
                }
            };
            PdfLink = model.PdfLink;
            SourceDescription = model.Overview;
            ProtocolResourceReferences = model.ProtocolResourceReferences;
            CommonResourceReferences = model.CommonResourceReferences;
            name = model.Name;
            VideoDesktop = model.VideoWebLink;
            LoadLogo(model.Logo);
        }
        public string DisplayName
        {
            get
            {
                // An empty or null stored name falls back to the protocol parameters, so assigning
                // "" makes the getter return DataHub.Parameters.Name.
                if (!String.IsNullOrEmpty(name))
                {
                    return name;
                }
                return DataHub.Parameters.Name;
            }
            set
            {
                name = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        public System.Collections.Generic.IEnumerable<NormeRex.Data.Xml.ResourceReferencesReference> 
            ProtocolResourceReferences
        {
            get
            {
                return protocolResourceReferences;
            }
            set
            {
                protocolResourceReferences = value;
                // The two dependent properties are derived from this collection, so they are
                // notified as well.
                RaisePropertyChanged("ProtocolResourceReferences");
                RaisePropertyChanged("IsEnabledResourceReferences");
                RaisePropertyChanged("IsHelpInformationLinkVisible");
            }
        }
        public System.Collections.Generic.IEnumerable<NormeRex.Data.Xml.ResourceReferencesReference> CommonResourceReferences
        {
            get
            {
                return commonResourceReferences;
            }
            set
            {
                commonResourceReferences = value;
                RaisePropertyChanged("CommonResourceReferences");
                RaisePropertyChanged("IsEnabledResourceReferences");
                RaisePropertyChanged("IsHelpInformationLinkVisible");
            }
        }
        public bool IsEnabledResourceReferences
        {
            get
            {
                // Count() walks each sequence on every read. With a null sequence the int? sum is
                // null, and null > 0 is false. Example: 2 protocol and 0 common gives 2, so true;
                // null protocol and 3 common gives null, so false.
                var protocolResourceReferencesCount = ProtocolResourceReferences?.Count();
                var commonResourceReferencesCount = CommonResourceReferences?.Count();
                var referencesCount = protocolResourceReferencesCount + commonResourceReferencesCount;
                const int zero = 0;
                return referencesCount > zero;
            }
        }
        public bool IsHelpInformationLinkVisible
        {
            get
            {
                // True only when there are no references, the formatted description is empty, and
                // the user could add content (CanPerformAtLeastOneOperation).
                if (!IsEnabledResourceReferences)
                {
                    if (String.IsNullOrEmpty(this.Description))
                    {
                        return CanPerformAtLeastOneOperation;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Recomputed from SourceDescription on every read; the SourceDescription setter raises
        /// this name so bindings pick up the new text.
        /// </summary>
        public string Description => NormeRex.Common.Desktop.ApplicationHelpers.OverviewSectionFormatter.FormatToViewOverview(this.SourceDescription);
        string[] SourceDescription
        {
            get
            {
                return sourceDescription;
            }
            set
            {
                sourceDescription = value;
                RaisePropertyChanged(
                    "SourceDescription");
                RaisePropertyChanged(
                    "Description");
                RaisePropertyChanged(
                    "IsHelpInformationLinkVisible");
            }
        }
        public string VideoDesktop
        {
            get
            {
                return VideoWebLinkValue;
            }
            private set
            {
                // Skips notification when the link is unchanged; string.Equals treats two nulls as
                // equal.
                if (string.Equals(VideoWebLinkValue,value))
                {
                    return;
                }
                this.VideoWebLinkValue = value;
                RaisePropertyChanged("VideoDesktop");
            }
        }
        public System.Windows.Media.ImageSource LogoImage
        {
            get
            {
                return logoImage;
            }
            private set
            {
                // Reference comparison: a new ImageSource object always notifies, even if it
                // decodes to the same picture.
                if (ReferenceEquals(logoImage,value))
                {
                    return;
                }
                this.logoImage = value;
                RaisePropertyChanged("LogoImage");
            }
        }
        public bool CanEditOverview
        {
            get
            {
                return CanEditOperations[NormeRex.Desktop.Security.Operations.EditOverview];
            }
        }
        public bool CanEditReferences
        {
            get
            {
                return CanEditOperations[NormeRex.Desktop.Security.Operations.EditReferences];
            }
        }
        public Dictionary<Operation,bool> CanEditOperations
        {
            get
            {
                return canEditOperations;
            }
        }
        /// <summary>
        /// Requires at least one granted edit operation, a package opened as a protocol, and a
        /// section that is not read-only. RefreshReadOnly re-raises this property because
        /// IsReadOnly feeds it.
        /// </summary>
        public bool CanPerformAtLeastOneOperation => CanEditOperations.ContainsValue(true) && 
                                                     Package.IsOpenedAsProtocol && 
                                                     !IsReadOnly;
        public string PdfLink
        {
            get
            {
                return pdfLink;
            }
            // Assigned from the model in the constructor; the setter raises no change
            // notification.
            set
            {
                pdfLink = value;
            }
        }
        public bool HasPdfLink
        {
            get
            {
                return CanViewPdf();
            }
        }
        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        CommonResourceReferencesOperations CommonReferenceOps => 
            Container.Resolve<CommonResourceReferencesOperations>();

        public OverviewSection Model
        {
            get
            {
                return model;
            }
        }
        public ICommand ViewPdfCommand
        {
            get
            {
                return viewPdfCommand;
            }
        }
        public ICommand OpenOverviewEditorCommand
        {
            get
            {
                return openOverviewEditorCommand;
            }
        }
        public ICommand OpenResourceReferenceEditorCommand
        {
            get
            {
                return openResourceReferenceEditorCommand;
            }
        }
        public RelayCommand<string> RequestNavigateCommand
        {
            get
            {
                return requestNavigateCommand;
            }
        }
        public ICommand RequestHelpNavigateCommand
        {
            get
            {
                return requestHelpNavigateCommand;
            }
        }
        void OpenOverviewEditor()
        {
            // The audit entry is written before the dialog opens, so it is recorded whether the
            // user accepts or cancels.
            EnhancedSecurity.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.EditOverview);
            EditOverviewWindow editOverviewWindow = Container.Resolve<EditOverviewWindow>();
            editOverviewWindow.ProtocolName = this.DisplayName;
            editOverviewWindow.ProtocolDescription = this.SourceDescription;
            bool? dialogResult = editOverviewWindow.ShowDialog();
            // Only an explicit true result applies the edit; null or false leaves the DataHub and
            // the properties unchanged.
            if (dialogResult.HasValue)
            {
                if (dialogResult.Value)
                {
                    string n = editOverviewWindow.ProtocolName;
                    var d = editOverviewWindow.ProtocolDescription;
                    // The DataHub is updated first. Then the local properties are updated, which
                    // raises their notifications, and RaiseDataChanged reports the modification.
                    DataHub.UpdateProtocolOverview(n, d);
                    DisplayName = n;
                    SourceDescription = d;
                    RaiseDataChanged(true);
                }
            }
        }
        void OpenResourceReferenceEditor()
        {
            EnhancedSecurity.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.EditReferences);
            // The editor receives CreateCopy results rather than the bound items, and the accepted
            // results replace the collections wholesale.
            var vm = new NormeRex.Desktop.Analysis.ViewModels.ResourceReferenceEditorViewModel(
                Container,
                ProtocolResourceReferences.Select(x => NormeRex.Data.Xml.ModelExtensions.CreateCopy(x)),
                CommonResourceReferences.Select(x => NormeRex.Data.Xml.ModelExtensions.CreateCopy(x)));
            var window = Container.Resolve<NormeRex.Desktop.Analysis.Views.ResourceReferencesEditorWindow>();
            window.DataContext = vm;
            var dialogResult = window.ShowDialog();
            // Cancel or close without a result leaves both reference sets untouched.
            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return;
            }

            ProtocolResourceReferences = vm.GetValidProtocolResourceReferences();
            // Passes the value just assigned, so the DataHub receives exactly the filtered set now
            // shown.
            DataHub.UpdateProtocolResources(ProtocolResourceReferences);
            CommonResourceReferences = vm.GetValidCommonResourceReferences();
            // Common references are saved as a ResourceReferences container through the common
            // reference operations, separately from the protocol's own references.
            var commonLinks = new NormeRex.Data.Xml.ResourceReferences
            {
                Reference = CommonResourceReferences.ToArray()
            };
            CommonReferenceOps.SaveCommonResourceReferences(commonLinks);
           RaiseDataChanged(true);
        }
        void RequestNavigate(string uri)
        {
            if (String.IsNullOrEmpty(uri))
            {
                return;
            }
            Uri target;
            // Only absolute http or https addresses are opened; anything else, such as a relative
            // path or a file URI, is logged and ignored.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out target) || !IsWebUri(target))
            {
                Log.Warn("The link \"" + uri + "\" is not a web address and was not opened.");
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(target.AbsoluteUri));
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                PopupNotificationService.Show(ex.Message, "NormeRex", NormeRex.PlugIns.Notifications.NotificationType.Error);
            }
        }
        void RequestHelpNavigate(string topic)
        {
            if (String.IsNullOrEmpty(topic))
            {
                return;
            }
            try
            {
                ContextHelp.ShowTopic(topic);
            }
            catch (Exception ex)
            {
                PopupNotificationService.Show(ex.Message, "NormeRex", NormeRex.PlugIns.Notifications.NotificationType.Error);
            }
        }
        public void LoadLogo(string logoPath)
        {
            // A null or empty path clears the logo; a path that does not exist also clears it and
            // logs a warning.
            if (String.IsNullOrEmpty(logoPath))
            {
                LogoImage = null;
                return;
            }
            if (!File.Exists(logoPath))
            {
                Log.Warn("A logo image file was expected at \"" + logoPath + "\", but was not found.");
                LogoImage = null;
                return;
            }
            // The file is copied into memory and its handle is closed by the using block, so the
            // bitmap decodes from the memory stream instead of the file.
            var memory = new MemoryStream();
            using (var fileStream = File.Open(logoPath,FileMode.Open,FileAccess.Read))
            {
                fileStream.CopyTo(memory);
            }
            // CopyTo leaves the stream at its end; without rewinding, the bitmap would read from
            // the end and find no data.
            memory.Position = 0;
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = memory;
            image.EndInit();
            LogoImage = image;
        }
        bool CanViewPdf()
        {
            Uri target;
            // The link must pass both the well-formed check and TryCreate. Example: an absolute
            // file URI whose path ends in ".PDF" passes because the extension test ignores case;
            // an https address passes whatever its extension; a relative path or an ftp address
            // fails.
            if (!Uri.IsWellFormedUriString(PdfLink, UriKind.Absolute) || !Uri.TryCreate(PdfLink, UriKind.Absolute, out target))
            {
                return false;
            }
            return IsWebUri(target) ||
                   (target.IsFile && string.Equals(Path.GetExtension(target.LocalPath), ".pdf", StringComparison.OrdinalIgnoreCase));
        }
        static bool IsWebUri(Uri uri)
        {
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }
        void ViewPdf()
        {
            // Re-checked here because the command can be executed directly, without its CanExecute
            // having been queried.
            if (!CanViewPdf())
            {
                return;
            }
            try
            {
                // The link string is handed to Process.Start to open it. Any failure is logged
                // with the exception, and the user sees a warning.
                Process.Start(PdfLink);
            }
            catch(Exception ex)
            {
                Log.Error("PDF document could not be opened.",ex);
                PopupNotificationService.Show("Pdf viewer could not be started. Please ensure you own an appropriate application and try again.", "NormeRex", NormeRex.PlugIns.Notifications.NotificationType.Warning);
            }
        }
        void OnResultsVersionChanged()
        {
            // Re-applies the protocol and references to the model, then re-reads only the overview
            // text and the name into their notifying properties.
            this.RefreshModel();
            this.SourceDescription = Model.Overview;
            this.DisplayName = Model.Name;
        }
        void RefreshModel()
        {
            Model.ApplyProtocol(Package.Protocol);
            ResourceReferences commonReferences = CommonReferenceOps.GetCommonResourceReferences();
            // The model combines the protocol parameters' references with the common references
            // loaded from the store.
            Model.SetResourceReferences(DataHub.Parameters.References, commonReferences.Reference);
        }
        public override void SubscribeToPermissions()
        {
            base.SubscribeToPermissions();
            // Re-reads the overview whenever the results version changes. DisplayName is raised
            // because its fallback value comes from the DataHub.
            DataHub.ResultsVersionChanged += OnResultsVersionChanged;
            RaisePropertyChanged("DisplayName");
        }
        protected override void RefreshReadOnly()
        {
            base.RefreshReadOnly();
            RaisePropertyChanged("CanPerformAtLeastOneOperation");
        }
        protected override bool ComputeReadOnly()
        {
            // Read-only if the base says so. Otherwise it is read-only exactly when the
            // permissions do not allow modifying input data. Example: base false and
            // CanModifyInputData false gives true.
            if (!base.ComputeReadOnly())
            {
                return !Permissions.CanModifyInputData;
            }
            return true;
        }
    }
}
