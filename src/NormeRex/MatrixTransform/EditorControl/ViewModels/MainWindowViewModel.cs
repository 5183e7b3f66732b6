/*
 * Top-level editor view model that resolves the seven section view models from the dependency
 * container and wires them together. InitViewModels runs each section's uncommon-settings setup
 * and forwards every configurable section's PropertyEditorControlsInitializedChanged through this
 * class's own event. It also listens to the transform section's ShowAllPropertiesChanged, which,
 * like a valid XML state at init time, drives UpdateSectionsIsHidden. GetSectionViewModels fixes
 * the order all these loops rely on, and DisposeExecute undoes the subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Common;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class MainWindowViewModel : SourcedViewModelBase
    {
        // ReSharper disable once TooManyDependencies
        public MainWindowViewModel(IDependencyContainer container)
            : base(container)
        {
            TransformSectionViewModel = Container.Resolve<TransformSectionViewModel>();
            MatrixSectionViewModel = Container.Resolve<MatrixSectionViewModel>();
            EvaluationSectionViewModel = Container.Resolve<EvaluationSectionViewModel>();
            ValidationSectionViewModel = Container.Resolve<ValidationSectionViewModel>();
            AdviceSectionViewModel = Container.Resolve<AdviceSectionViewModel>();
            ReportSectionViewModel = Container.Resolve<ReportSectionViewModel>();
            XmlSectionViewModel = Container.Resolve<XmlSectionViewModel>();

            // This runs only after all seven properties are assigned, because InitViewModels
            // iterates every section and dereferences each one.
            InitViewModels();
        }

        public event System.EventHandler<bool> PropertyEditorControlsInitializedChanged;

        public TransformSectionViewModel TransformSectionViewModel { get; }

        public MatrixSectionViewModel MatrixSectionViewModel { get; }

        public EvaluationSectionViewModel EvaluationSectionViewModel { get; }

        public ValidationSectionViewModel ValidationSectionViewModel { get; }

        public AdviceSectionViewModel AdviceSectionViewModel { get; }

        public ReportSectionViewModel ReportSectionViewModel { get; }

        public XmlSectionViewModel XmlSectionViewModel { get; }

        public void InitViewModels()
        {
            foreach (var sectionViewModel in GetSectionViewModels())
            {
                sectionViewModel.InitializeUncommonSettings();

                if (sectionViewModel is Helpers.IHasConfiguration configurableViewModel)
                {
                    // Removing before adding leaves exactly one subscription per configuration,
                    // even if InitViewModels, which is public, runs more than once.
                    configurableViewModel.Configuration.PropertyEditorControlsInitializedChanged -= OnPropertyEditorControlsInitializedChanged;
                    configurableViewModel.Configuration.PropertyEditorControlsInitializedChanged += OnPropertyEditorControlsInitializedChanged;
                }
            }

            TransformSectionViewModel.ShowAllPropertiesChanged -= TransformSectionViewModelOnShowAllPropertiesChanged;
            TransformSectionViewModel.ShowAllPropertiesChanged += TransformSectionViewModelOnShowAllPropertiesChanged;

            // Hiding is recomputed here only when the hub reports valid XML; otherwise sections
            // keep their IsHidden value until ShowAllPropertiesChanged fires.
            if (Hub.IsXmlValid)
            {
                UpdateSectionsIsHidden();
            }
        }

        private void OnPropertyEditorControlsInitializedChanged(object sender, bool e)
        {
            // Passes the original sender and flag on unchanged, so subscribers can see which
            // configuration raised the event.
            PropertyEditorControlsInitializedChanged?.Invoke(sender, e);
        }

        private void TransformSectionViewModelOnShowAllPropertiesChanged(object sender, System.EventArgs e)
        {
            UpdateSectionsIsHidden();
        }

        private void UpdateSectionsIsHidden()
        {
            // Because && binds tighter than ||, this reads (!ShowAllProperties && IsChartMode) ||
            // !IsProLicenseAvailable. With a pro license, sections are hidden only in chart mode
            // with ShowAllProperties false; without one, they are hidden regardless.
            var isHidden = !TransformSectionViewModel.ShowAllProperties &&
                           TransformSectionViewModel.IsChartMode
                           || !IsProLicenseAvailable;

            // Skip(1) drops the transform section, which is yielded first, so this method never
            // hides it.
            foreach (var sectionViewModel in GetSectionViewModels().Skip(1))
            {
                sectionViewModel.IsHidden = isHidden;
            }
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
            foreach (var viewModel in GetSectionViewModels())
            {
                viewModel?.SetIsReadOnly(isReadOnly);
            }
        }

        /// <summary>
        /// Skip(1) in UpdateSectionsIsHidden depends on this order, so the transform section must
        /// stay first.
        /// </summary>
        private IEnumerable<SectionViewModelBase> GetSectionViewModels()
        {
            yield return TransformSectionViewModel;
            yield return MatrixSectionViewModel;
            yield return EvaluationSectionViewModel;
            yield return ValidationSectionViewModel;
            yield return AdviceSectionViewModel;
            yield return ReportSectionViewModel;
            yield return XmlSectionViewModel;
        }

        protected override void DisposeExecute()
        {
            // If the transform section is null, InitViewModels would have thrown before
            // subscribing anything, so there is nothing to unhook.
            if (TransformSectionViewModel == null)
            {
                return;
            }

            GetSectionViewModels()
                .OfType<Helpers.IHasConfiguration>()
                .ForEach(x =>
                {
                    x.Configuration.PropertyEditorControlsInitializedChanged -= OnPropertyEditorControlsInitializedChanged;
                });

            TransformSectionViewModel.ShowAllPropertiesChanged -= TransformSectionViewModelOnShowAllPropertiesChanged;
        }
    }
}
