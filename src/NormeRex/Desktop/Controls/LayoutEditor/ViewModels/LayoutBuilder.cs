/*
 * Holds the editable layout and the index of the container being edited, and applies fills and
 * erasures to that container. The constructor first turns the population settings into assay
 * layouts, falls back to a default layout when no user layout is given, and then builds the shape
 * builder over the final layout. Fill, FillAll and EraseSample replace the current container's
 * samples and raise LayoutContainerChanged. FillAllAsPreview makes the same replacement without
 * raising it.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Layout.Sampling;
using NormeRex.Layout.Sampling.Models;

namespace NormeRex.Desktop.Controls.LayoutEditor.ViewModels
{
    public class LayoutBuilder
    {
        private int _currentContainer;
        private readonly NormeRex.Data.Layout.LayoutDetails.Layout _userLayout;
        private readonly assayLayouts _assayLayouts;
        private Action _layoutContainerChanged;
        private readonly SampleShapeBuilder _sampleShapeBuilder;

        public LayoutBuilder(NormeRex.Data.Layout.LayoutDetails.Layout userLayout, LayoutEditorPopulation populationLayout)
        {
            // This must run first, because DefaultLayout on the next line reads AssayLayouts.
            _assayLayouts  = PopulationLayout(populationLayout);
            _userLayout = userLayout ?? DefaultLayout(populationLayout);
            _sampleShapeBuilder = new SampleShapeBuilder(UserLayout);
            CurrentContainer = default;
        }

        public int CurrentContainer
        {
            get
            {
                // This is an edge case between the attached editors creating the ViewModel
                // and the layout being changed from a multi to non mutli-plate.
                return _currentContainer < UserLayout.Containers.Count ? _currentContainer : 0;
            }
            // Any value is stored unchecked; the getter reads an index at or past the container
            // count as 0, so 3 on a one-container layout reads as 0.
            set => _currentContainer = value;
        }

        public NormeRex.Data.Layout.LayoutDetails.Layout UserLayout => _userLayout;
        public assayLayouts AssayLayouts => _assayLayouts;


        #region Events

        public event Action LayoutContainerChanged
        {
            add => _layoutContainerChanged += value;
            remove => _layoutContainerChanged -= value;
        }

        private void RaiseLayoutContainerChanged()
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            var layoutContainerChanged = _layoutContainerChanged;
            if (layoutContainerChanged == null) return;

            layoutContainerChanged();
        }

        #endregion

        #region Fill

        public Dictionary<int, SampleInfo> Fill(Range<int> range, FillEditSettingsViewModel fillEditSettings)
        {
            // The dictionary the shape builder produces is both written into the current container
            // and handed back to the caller.
            var newSample = _sampleShapeBuilder.Build(fillEditSettings, range);
            UserLayout.ReplaceSamples(CurrentContainer, newSample);
            RaiseLayoutContainerChanged();
            return newSample;
        }

        public void FillAllAsPreview(IReadOnlyList<SampleInfo> sampleInfo)
        {
            // The container is swapped for a copy that carries the new samples rather than being
            // edited in place, and no event is raised.
            UserLayout.Containers[CurrentContainer] = UserLayout.Containers[CurrentContainer].Copy(sampleInfo);
        }

        public void FillAll(IReadOnlyList<SampleInfo> sampleInfo)
        {
            FillAllAsPreview(sampleInfo);
            RaiseLayoutContainerChanged();
        }

        /// <summary>
        /// Clears every position that shares the erased sample's type and group, and moves higher
        /// groups of that type down by one. For example, with type 4 in groups 1, 2 and 3, erasing
        /// a group 2 position turns all group 2 positions into UnusedType with group 0 and
        /// renumbers group 3 to 2, while group 1 is left unchanged.
        /// </summary>
        public void EraseSample(int position)
        {
            var container = UserLayout.Containers[CurrentContainer];
            var originalSample = container.Positions[position];

            // Moving items back down as needed
            var samples = new List<SampleInfo>(container.Positions);
            for (var i = 0; i < samples.Count; i++)
                if (samples[i].TypeId == originalSample.TypeId)
                    if (samples[i].Group == originalSample.Group)
                        samples[i] = new SampleInfo(UnusedType, 0);
                    else
                    {
                        if (samples[i].Group > originalSample.Group)
                            samples[i] = new SampleInfo(samples[i].TypeId, samples[i].Group - 1);
                    }

            FillAll(samples);
            RaiseLayoutContainerChanged();
        }

        #endregion

        #region Helpers

        private NormeRex.Data.Layout.LayoutDetails.Layout DefaultLayout(LayoutEditorPopulation populationLayout)
        {
            var defaultLayoutSettings = UserLayoutHelpers.GetUserLayout(AssayLayouts, populationLayout.Default);
            var defaultLayout = LayoutDetailsFactory.ToLayoutDetails(defaultLayoutSettings, 0);
            // The layout is rebuilt so that it carries the population's IsMultiple flag instead of
            // what the converted settings produced.
            return new NormeRex.Data.Layout.LayoutDetails.Layout(defaultLayout.SampleTypes, defaultLayout.Width, defaultLayout.Height,
                defaultLayout.Containers, populationLayout.IsMultiple);
        }

        public bool IsMultiPlate => UserLayout.IsMultiple;

        #endregion

        private assayLayouts PopulationLayout(LayoutEditorPopulation populationLayout)
        {
            // Width and Height are narrowed to byte for the assay layout.
            return new assayLayouts
            {
                Width = (byte) populationLayout.Width,
                Height = (byte) populationLayout.Height,
                SampleTypes = populationLayout.SampleTypes,
                Rules = UserLayoutHelpers.ToLayoutRules(populationLayout.Rules)
            };
        }
    }
}
