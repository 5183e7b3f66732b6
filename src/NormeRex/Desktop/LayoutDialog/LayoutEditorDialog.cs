using System;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Desktop.LayoutDialog
{
    /// <summary>
    /// The layout editor as a dialog (the desktop container registers it as the <see cref="ILayoutEditorDialog"/> that
    /// the Layout Editor program, the protocol wizard's layout step and the analysis layout check open): a window
    /// holding the layout editor (Controls.LayoutEditor.LayoutEditor) on a child container of the program's, in which
    /// the edited layout is held.
    /// </summary>
    public class LayoutEditorDialog : ILayoutEditorDialog
    {
        private readonly IDependencyContainer container;

        public LayoutEditorDialog(IDependencyContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// Edits a plate layout; a null population (the Layout Editor program and the layout check give none) is the
        /// one of the layout being edited. Saved when the editor saves a valid layout, cancelled when the window is
        /// closed without; with <paramref name="addToAuditTrail"/> a save is written to the audit trail.
        /// </summary>
        public LayoutEditorDialogResult ShowPlate(LayoutEditorPopulation population, UserLayoutType layoutToEdit, bool addToAuditTrail)
        {
            var editorContainer = CreateEditorContainer(population, layoutToEdit);
            var savedLayout = LayoutEditorWindow.ShowEditor(editorContainer);
            if (savedLayout == null)
            {
                return LayoutEditorDialogResult.Cancelled();
            }

            if (addToAuditTrail)
            {
                container.Resolve<ISecurityManagerClient>().AddAuditTrailEntryOperation(Operations.EditLayout, "The layout was edited and saved.");
            }

            return LayoutEditorDialogResult.Saved(savedLayout);
        }

        /// <summary>
        /// Edits a rack layout in the rack layout editor (RackLayoutEditor.Control.RackLayoutEditor): saved when the editor
        /// saves a layout that passes the rack checks, cancelled when the window is closed without; with
        /// <paramref name="addToAuditTrail"/> a save is written to the audit trail. The saved layout is handed back as a
        /// rack layout (its sequence, padded to whole rows).
        /// </summary>
        public LayoutEditorDialogResult ShowRack(UserLayoutType layoutToEdit, assayLayouts config, bool addToAuditTrail)
        {
            if (layoutToEdit == null)
            {
                throw new ArgumentNullException(nameof(layoutToEdit), "A rack layout to edit is needed.");
            }

            var savedLayout = RackLayoutEditorWindow.ShowEditor(container, layoutToEdit);
            if (savedLayout == null)
            {
                return LayoutEditorDialogResult.Cancelled();
            }

            if (addToAuditTrail)
            {
                container.Resolve<ISecurityManagerClient>().AddAuditTrailEntryOperation(Operations.EditLayout, "The layout was edited and saved.");
            }

            return LayoutEditorDialogResult.Saved(savedLayout.ToLayoutDetailsRack());
        }

        /// <summary>
        /// The child container the editor works in: the layout being edited (or, with none, the population's default
        /// layout) in its <see cref="LayoutBuilder"/>. The editor's view model disposes it.
        /// </summary>
        internal IDependencyContainer CreateEditorContainer(LayoutEditorPopulation population, UserLayoutType layoutToEdit)
        {
            var layout = layoutToEdit?.ToLayoutDetails();
            var editorContainer = container.CreateChildContainer();
            editorContainer.RegisterInstance(new LayoutBuilder(layout, population ?? PopulationOf(layoutToEdit)));
            return editorContainer;
        }

        /// <summary>
        /// The population of a layout given without one: its size, sample types and number of plates, with no rules.
        /// </summary>
        internal static LayoutEditorPopulation PopulationOf(UserLayoutType layout)
        {
            if (layout == null)
            {
                throw new ArgumentNullException(nameof(layout), "A layout to edit or a population is needed.");
            }

            return new LayoutEditorPopulation
            {
                Width = (sbyte)layout.LayoutDimensions.Width,
                Height = (sbyte)layout.LayoutDimensions.Height,
                SampleTypes = layout.SampleTypes,
                IsMultiple = layout.HasMultipleLayouts(),
                Rules = new LayoutEditorPopulationRule[0]
            };
        }
    }
}
