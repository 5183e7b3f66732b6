using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using System;
using System.Linq;
using System.Collections.Generic;
using NormeRex.PlugIns.Interfaces;

namespace ImportWizard
{
    /// <summary>
    /// Checks the current layout against the measured positions and reports warnings.
    /// </summary>
    internal class LayoutCheckPresenter
    {
        /// <summary>
        /// Container
        /// </summary>
        private readonly IDependencyContainer container;

        /// <summary>
        /// Gets the enhanced security.
        /// </summary>
        /// <value>The enhanced security.</value>
		private readonly ISecurityManagerClient enhancedSecurity;

        /// <summary>
        /// Log
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Notification service provider
        /// </summary>
        private readonly ISaamProvider saamProvider;

        /// <summary>
        /// Notification service for popupups
        /// </summary>
        private readonly INotificationService popupNotificationService;

        /// <summary>
        /// Gets the assay package content.
        /// </summary>
        /// <value>The assay package content.</value>
		private readonly IAssayPackageContent assayPackageContent;

        /// <summary>
        /// Gets the layout editor
        /// </summary>
        /// <value>The layout editor.</value>
		private readonly ILayoutEditorDialog layoutEditor;

        /// <summary>
        /// Data hub to get current package data
        /// </summary>
        private readonly AssayProtocolDataHub dataHub;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutCheckPresenter" /> class.
        /// </summary>
        /// <param name="container">Container</param>
        public LayoutCheckPresenter(IDependencyContainer container)
        {
            if (container == null)
            {
				throw new ArgumentNullException("container");
            }

            this.container = container;
			// All services are resolved once here. The properties below only return these cached
			// instances.
			enhancedSecurity = Container.Resolve<ISecurityManagerClient>();
			log = Container.Resolve<ILog>();
			saamProvider = Container.Resolve<ISaamProvider>();
			popupNotificationService = Container.Resolve<INotificationService>();
			assayPackageContent = Container.Resolve<IAssayPackageContent>();
			layoutEditor = Container.Resolve<ILayoutEditorDialog>();
			dataHub = Container.Resolve<AssayProtocolDataHub>();
        }

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> positionNoun = (isSingular) => isSingular ? "position" : "positions";

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> sampleNoun = (isSingular) => isSingular ? "sample" : "samples";

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> determiner = (isSingular) => isSingular ? "this" : "these";

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> capitalizedDeterminer = (isSingular) => isSingular ? "This" : "These";

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> pastBeVerb = (isSingular) => isSingular ? "was" : "were";

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> presentBeVerb = (isSingular) => isSingular ? "is" : "are";

        /// <summary>
        /// Get delegate returning some of multiple words used in the warning strings
        /// </summary>
        private static Func<bool, string> haveVerb = (isSingular) => isSingular ? "has" : "have";

        /// <summary>
        /// Container
        /// </summary>
        private IDependencyContainer Container
        {
			get 
			{ 
				return container; 
			}
        }

        /// <summary>
        /// Gets the enhanced security.
        /// </summary>
        /// <value>The enhanced security.</value>
		private ISecurityManagerClient EnhancedSecurity
        {
			get 
			{ 
				return enhancedSecurity; 
			}
        }

        /// <summary>
        /// Log
        /// </summary>
        private ILog Log
        {
			get 
			{ 
				return log; 
			}
        }

        /// <summary>
        /// Notification service
        /// </summary>
        private ISaamProvider SaamProvider
        {
			get 
			{ 
				return saamProvider; 
			}
        }

        /// <summary>
        /// Notification service for popupups
        /// </summary>
        private INotificationService PopupNotificationService
        {
			get 
			{ 
				return popupNotificationService; 
			}
        }

        /// <summary>
        /// Gets the assay package content.
        /// </summary>
        /// <value>The assay package content.</value>
		private IAssayPackageContent AssayPackageContent
        {
			get 
			{ 
				return assayPackageContent; 
			}
        }

        /// <summary>
        /// Gets the layout editor
        /// </summary>
        /// <value>The layout editor.</value>
		private ILayoutEditorDialog LayoutEditor
        {
			get 
			{ 
				return layoutEditor; 
			}
        }

        /// <summary>
        /// Data hub to get current package data
        /// </summary>
        private AssayProtocolDataHub DataHub
        {
			get 
			{ 
				return dataHub; 
			}
        }

        /// <summary>
        /// Gets the layout manager
        /// </summary>
        private LayoutManager LayoutManager { get => DataHub.Layout; }

        /// <summary>
        /// Gets the active containers from the layout manager
        /// </summary>
        private Containers<double> ActiveContainers { get => LayoutManager.ActiveContainerCollection; }

        /// <summary>
        /// Gets the current layout
        /// </summary>
        private Layout CurrentLayout { get => LayoutManager.CurrentLayout; }

        /// <summary>
        /// Gets a value indicating whether it is multiplex
        /// </summary>
        private bool EntireLayoutRepresentsMultiplex { get => LayoutManager.IsMultiplex; }

        /// <summary>
        /// Checks the current layout against the measured positions
        /// </summary>
        public void CheckLayout()
        {
            ImpliedUnmeasuredPositions();
        }

        /// <summary>
        /// Reports the unmeasured positions implied by the current layout.
        /// </summary>
        private void ImpliedUnmeasuredPositions()
        {
            // Without a layout or measured containers there is nothing to compare against.
            // Existing notifications are left untouched in that case.
            if (CurrentLayout == null || ActiveContainers == null)
            {
                return;
            }

            // Both warnings are removed before the new check runs, so a stale warning never stays
            // visible after the layout or the measurements change.
            ClearExistingNotifications();

            var positions = GetPositionSummaries();
            // When there is nothing to report, the method returns here, after the clear, so no
            // warning is left showing.
            if (positions.HasNoNonUsedSamples())
            {
                return;
            }

            // The "all unused" warning takes precedence. A container with no usable samples needs
            // a new layout, and converting single positions cannot fix that.
            if (positions.AnyContainerAllUsedOverlap())
            {
                ReportPositionsNotUsedOnLayout(positions);
            }
            else
            {
                ReportPositionsNotMeasuredButUsedOnLayout(positions);
            }
        }

        /// <summary>
        /// Clears the existing unused/unmeasured notifications
        /// </summary>
        private void ClearExistingNotifications()
        {
            SaamProvider.Remove(KnownNotifications.NonUsedLayoutPositionsDetected);
            SaamProvider.Remove(KnownNotifications.NonMeasuredPositionsDetected);
        }

        /// <summary>
        /// Gets the position summaries for each container
        /// </summary>
        /// <returns></returns>
        private LayoutBuilder GetPositionSummaries()
        {
            return new LayoutBuilder(GetContainerPositions().ToArray());
        }

        /// <summary>
        /// Gets the position summaries for each container
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ContainerPositions> GetContainerPositions()
        {
            if (CurrentLayout == null || ActiveContainers == null)
            {
                yield break;
            }

            if (EntireLayoutRepresentsMultiplex)
            {            
                yield return CreateContainerPositionsForMultiplex();
            }
            else
            {
                // In the non-multiplex case there is one summary per active container, in index
                // order. Conversion later relies on the same index order.
                for (int i = 0; i < ActiveContainers.Count; ++i)
                {
                    yield return CreateContainerPositionsForMultiplate(i);
                }
            }
        }

        /// <summary>
        /// Gets the summary of all unmeasured U positions
        /// </summary>
        /// <returns>Read only collection of unmeasured U positions</returns>
        private ContainerPositions CreateContainerPositionsForMultiplex()
        {
            // First() throws when the current layout has no containers. In multiplex mode only
            // this container is checked for used positions.
            var firstContainer = CurrentLayout.Containers.First();

            return new ContainerPositions(
                ActiveContainers.GetNonMeasuredUPositionsForMultiplex().ToArray(),
                GetPositionIdsUsedOnLayout(firstContainer));
        }

        /// <summary>
        /// Gets the summary of all unmeasured U positions
        /// </summary>
        /// <param name="containerIndex">The container index the positions belong to</param>
        /// <returns>Read only collection of unmeasured U positions</returns>
        private ContainerPositions CreateContainerPositionsForMultiplate(int containerIndex)
        {
            // The layout container is looked up by the index of the active container, so a layout
            // with fewer containers is still mapped to a container.
            var container = CurrentLayout.GetCorrespondingContainer(containerIndex);

            var nonMeasuredUPositions = 
                ActiveContainers.GetNonMeasuredUPositionsForMultiplate(containerIndex).ToArray();

            var positionIdsUsedOnLayout = GetPositionIdsUsedOnLayout(container);

            return new ContainerPositions(nonMeasuredUPositions, positionIdsUsedOnLayout);
        }

        /// <summary>
        /// Gets the positions ids used on the Layout
        /// </summary>
        /// <returns>Read only collection of ids used for this container</returns>
        private IReadOnlyList<int> GetPositionIdsUsedOnLayout(Container container)
        {
            IReadOnlyList<SampleInfo> sampleInfo = container.Positions;

            // IndexesWhere yields 0-based indexes. Adding 1 turns them into the same 1-based
            // position ids that the non-measured position lists use.
            return 
                NormeRex.Data.Helpers.EnumerableExtensions.IndexesWhere(sampleInfo, x => x.IsUsed).Select(index => index + 1).ToArray();
        }


        /// <summary>
        /// Reports that all samples are either unmeasured or unused on at least one container.
        /// </summary>
        /// <param name="positions">The positions summaries.</param>
        private void ReportPositionsNotUsedOnLayout(LayoutBuilder positions)
        {
            string actions = string.Empty;

            // The link to create a layout is described only when the user may create layouts,
            // although the link action is attached either way.
            if (EnhancedSecurity.CanPerformOperation(Operations.CreateLayout))
            {
                actions = "\nPlease <a>create a new layout</a> that corresponds to your measured samples.";
            }

            string description = 
                string.Concat("All samples are either unmeasured or marked as unused on at least one layout container.", actions);

            SaamProvider.Display(
                KnownNotifications.NonUsedLayoutPositionsDetected, 
                SaamMessageType.Warning, 
                true, 
                true, 
                description,
                CreateLayoutEditorLinkAction(positions));
        }

        /// <summary>
        /// Reports the positions not measured but used on layout.
        /// </summary>
        /// <param name="positions">The positions summaries.</param>
        private void ReportPositionsNotMeasuredButUsedOnLayout(LayoutBuilder positions)
        {
            // Plural forms follow this count. The confirmation message uses the same isSingular
            // flag even though it shows a possibly different converted count.
            int count = positions.CountNonUsedSamples();

            // Zero counts as plural here, so it reads as "0 positions were".
            bool isSingular = count == 1;

            SaamProvider.Display(
               KnownNotifications.NonMeasuredPositionsDetected,
               SaamMessageType.Warning,
               true,
               true,
               GetUnmeasuredButUsedWarningText(isSingular, count),
               CreateConvertToUnusedLinkAction(isSingular));
        }

        /// <summary>
        /// Create the link action for the layout editor
        /// </summary>
        /// <param name="positions"></param>
        /// <returns></returns>
        private LinkAction CreateLayoutEditorLinkAction(LayoutBuilder positions)
        {
            return new LinkAction(
                s =>
                {
                    // The proposed layout is built when the link is clicked, from the layout that
                    // is current at that moment, not from the one current when the warning was
                    // shown.
                    Layout layout = positions.ToLayout(CurrentLayout);

                    var result = LayoutEditor.ShowPlate(
                        null,
                        layout.ToUserLayout(null, string.Empty),
                        false);

                    HandleLayoutEditingDialogResult(result);
                });

        }

        /// <summary>
        /// Handle the result of the LayoutEditorDialog
        /// </summary>
        /// <param name="result">The result.</param>
        private void HandleLayoutEditingDialogResult(LayoutEditorDialogResult result)
        {
            // A cancelled dialog, an unsaved dialog or a missing layout changes nothing.
            if (result == null || !result.IsSaved || result.Layout == null)
            {
                return;
            }

            try
            {
                // The user layout is converted once and the same details object is used both for
                // storing and for becoming the current layout.
                var layoutDetails = result.Layout.ToUserLayout().ToLayoutDetailsBase(0);

                // adding the layout to the custom layouts will automatically update the current layout as well
                LayoutManager.CustomUserLayouts.AddAndSave(layoutDetails, AssayPackageContent.GetOriginalPackageNameNoExt());
                LayoutManager.UpdateCurrentLayout(layoutDetails);
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
                // The popup service may be null, so the error is then only logged.
                PopupNotificationService?.Show(
                    e.Message, 
                    "NormeRex", 
                    NotificationType.Error, 
                    NotificationOptionsHolder.DefaultNotificationOptions);
            }
        }

        /// <summary>
        /// Gets the unmeasured but used warning text
        /// </summary>
        /// <param name="isSingular">A value indicating whether a single position</param>
        /// <param name="count">The number of missing positions</param>
        /// <returns></returns>
        private string GetUnmeasuredButUsedWarningText(bool isSingular, int count)
        {
            string actions = GetModifyAssaysActionDescriptions(isSingular);

            string consequence = GetFlaggedSamplesWarningText(isSingular);

            string text =
                string.Format(
                    "{0} {1} {2} not measured but {3} defined on the layout as containing {4}. ",
                    count,
                    positionNoun(isSingular),
                    pastBeVerb(isSingular),
                    presentBeVerb(isSingular),
                    sampleNoun(isSingular));

            return string.Concat(text, consequence, actions);
        }

        /// <summary>
        /// Gets the text describing how the unmeasured positions will be reported
        /// </summary>
        /// <param name="isSingular"></param>
        /// <returns></returns>
        private string GetFlaggedSamplesWarningText(bool isSingular)
        {
            // The wording depends on whether any measured matrix has the default MatrixType. Only
            // then is flagging stated as certain. Otherwise it is described as possible, together
            // with possible out-of-order group numbering.
            var anyDefaultTypeMatrices = 
                DataHub.Measurements.Matrices.Any(xmlMatrix => xmlMatrix.Type == default(MatrixType));

            if (!anyDefaultTypeMatrices)
            {
                return capitalizedDeterminer(isSingular) + " " + positionNoun(isSingular) + " might be reported as flagged and/or result in sample group numbering that appears to be out-of-order.";
            }

            return capitalizedDeterminer(isSingular) + " " + positionNoun(isSingular) + " will be reported as flagged.";
        }

        /// <summary>
        /// Gets the unmeasured command text
        /// </summary>
        /// <param name="isSingular"></param>
        /// <returns></returns>
        private string GetModifyAssaysActionDescriptions(bool isSingular)
        {
            string actions = string.Empty;

            // Edit Layout
            if (EnhancedSecurity.CanPerformOperation(Operations.EditLayout))
            {
                // Calculate
                if (EnhancedSecurity.CanPerformOperation(Operations.Calculate))
                {
                    actions = string.Concat(
                        "\nTo remove ",
                        determiner(isSingular), 
                        " ",
                        positionNoun(isSingular),
                        " from the analysis <a>convert the unmeasured sample ",
                        positionNoun(isSingular),
                        " to unused</a> and then recalculate the results.");
                }
            }

            return actions;
        }

        /// <summary>
        /// Create the link action  for the unmeasured positions
        /// </summary>
        /// <param name="isSingular"></param>
        /// <returns></returns>
        private LinkAction CreateConvertToUnusedLinkAction(bool isSingular)
        {
            return new LinkAction(
                s =>
                {
                    // The offer is removed before the layout changes so it cannot be clicked
                    // twice. The notification id is then reused to confirm the conversion.
                    SaamProvider.Remove(KnownNotifications.NonMeasuredPositionsDetected);

                    int numUnmeasuredUndefined;
                    // The count comes from the converted layout itself, not from the earlier
                    // warning text.
                    var layout = CreateLayoutWithUndefinedUPositions(out numUnmeasuredUndefined);

                    // this will cause a recalculation
                    LayoutManager.UpdateCurrentLayout(layout);

                    SaamProvider.Display(
                        KnownNotifications.NonMeasuredPositionsDetected,
                        SaamMessageType.Warning,
                        true,
                        true,
                        string.Format("{0} unmeasured sample {1} {2} been converted to unused.",
                            numUnmeasuredUndefined,
                            positionNoun(isSingular), 
                            haveVerb(isSingular)));

                    // The package is flagged as edited only after the layout update, which causes
                    // a recalculation, so the saved state includes the converted positions.
                    DataHub.RaisePackageEdited(false, false, true);
                });
        }

        /// <summary>
        /// This causes all unmeasured U positions to be set as unused on the layout.
        /// Copies the current layout and creates a new layout from it.
        /// </summary>
        /// <param name="numUnmeasuredUndefined">The number of unmeasured U positions.</param>
        /// <returns>The new layout</returns>
        private Layout CreateLayoutWithUndefinedUPositions(out int numUnmeasuredUndefined)
        {
            Layout layout = CreateNewLayoutWithPooledContainersIfNeeded();

            numUnmeasuredUndefined = 0;

            // traverse the containers of the new layout
            for (int containerIndex = 0; containerIndex < layout.Containers.Count; ++containerIndex)
            {
                Container container = layout.Containers[containerIndex];

                var sampleInfos = new List<SampleInfo>(container.Positions);

                IEnumerable<int> unmeasuredUPositions =
                    EntireLayoutRepresentsMultiplex ? 
                    ActiveContainers.GetNonMeasuredUPositionsForMultiplex() : 
                    ActiveContainers.GetNonMeasuredUPositionsForMultiplate(containerIndex);

                foreach (int uTypeId in unmeasuredUPositions)
                {
                    // Position ids are 1-based while sampleInfos is 0-based, so id 5 maps to index
                    // 4. An id larger than the container's position count would throw here.
                    int index = uTypeId - 1;

                    if (sampleInfos[index].IsUsed)
                    {
                        ++numUnmeasuredUndefined;
                        // The replacement is an unused sample with group 0, so FixSampleGroups
                        // skips it and leaves it as it is.
                        sampleInfos[index] = 
                            new SampleInfo(LayoutDetails.UnusedType, 0, null);
                    }
                }

                // Fix the group names of the non-unused samples
                FixSampleGroups(sampleInfos);

                // UseCurveContainer and UseCurveType properties must be carried over from the original container
                layout.Containers[containerIndex] =
                    new Container(sampleInfos)
                    {
                        UseCurveContainer = container.UseCurveContainer,
                        UseCurveType = container.UseCurveType
                    };
            }

            return layout;
        }

        /// <summary>
        /// Creates the new layout with pooled containers if needed.
        /// </summary>
        /// <returns>Copy of current layout with pooled containers, if needed</returns>
        private Layout CreateNewLayoutWithPooledContainersIfNeeded()
        {
            Layout layout = CurrentLayout;

            // One of the rare methods we actually retain the "Containers" term
            List<Container> containers = layout.Containers;

            // Multiplex treats the whole layout as one container, so only the first container is
            // compared with the measurements. This matches CreateContainerPositionsForMultiplex.
            int numContainersInLayoutForMultiplexEntireLayout = EntireLayoutRepresentsMultiplex ? 1 : ActiveContainers.Count;

            // The copy must hold one container per active container, or exactly one for multiplex.
            // Extra containers are cut from the end, and missing ones are filled with copies of
            // the last container.
            if (layout.Containers.Count > numContainersInLayoutForMultiplexEntireLayout)
            {
                // remove pooled containers as needed
                containers = layout.Containers.Take(numContainersInLayoutForMultiplexEntireLayout).ToList();
            }
            else if (layout.Containers.Count < numContainersInLayoutForMultiplexEntireLayout)
            {
                // Add pooled containers as needed - copy last container
                Container lastContainer = layout.Containers.Last();

                List<Container> pooledContainers =
                    Enumerable
                    .Range(0, numContainersInLayoutForMultiplexEntireLayout - layout.Containers.Count)
                    .Select(i => NormeRex.Data.Layout.LayoutDetails.Container.Copy(lastContainer))
                    .ToList();

                // Union removes duplicates by equality. The pooled containers are fresh copies, so
                // they are expected to be kept alongside the originals.
                containers = containers.Union(pooledContainers).ToList();
            }

            // return Layout with new list of Containers
            return new Layout(
                layout.SampleTypes,
                layout.Width,
                layout.Height,
                containers.Select(NormeRex.Data.Layout.LayoutDetails.Container.Copy).ToList());
        }

        /// <summary>
        /// Fixes the sample groups.
        /// </summary>
        /// <param name="sampleInfos">The sample infos.</param>
        /// <remarks>
        /// After changing some samples to "unused", the group numbers will need to be fixed
        /// so that all samples on the container that belong to the same SampleType have
        /// contiguous group numbers that start at 1.
        /// </remarks>
        private void FixSampleGroups(IList<SampleInfo> sampleInfos)
		{
			// index the positions, group them by sample type and order each type's positions by group
			List<List<List<IndexedPosition>>> positionGroupsPerType = 
				sampleInfos.Select((position, index) => new IndexedPosition((uint)(index + 1), position))
					.GroupBy(p => p.TypeId)
					.Where(t => t.Key > 1)
					.Select(t => t.GroupBy(p => p.Group).OrderBy(c => c.Key).Select(c => c.ToList()).ToList())
					.ToList();

			// go through the positions in group order
            foreach (var positionGroup in positionGroupsPerType)
			{
				// update the groupindex to a contiguous group index starting at 1
				for (int groupIndex = 0; groupIndex < positionGroup.Count; ++groupIndex)
				{
					foreach (IndexedPosition position in positionGroup[groupIndex])
					{
						// Group numbers are reassigned densely per sample type. If a type held
						// groups 1, 3 and 4 after conversion, they become 1, 2 and 3, and every
						// position in a group keeps sharing its new number.
						sampleInfos[(int)position.Index - 1] = new SampleInfo(position.TypeId, groupIndex + 1, null);
					}
				}
			}
		}
    }
}
