using NormeRex.Desktop.Analysis.ViewModels;

namespace ImportWizard
{
    /// <summary>
    /// The plate preview of a transform editor: the previewer shown beside the editor (MainWindow's preview host, the 3D
    /// view switch), on which the editor flashes the positions of what is selected while it may.
    /// </summary>
    internal partial class TransformEditorBase
    {
        private IPreviewer previewer;
        private bool canFlash;

        /// <summary>
        /// The plate preview shown beside the editor; none until the host gives one.
        /// </summary>
        public IPreviewer Previewer
        {
            get { return previewer; }
            set
            {
                previewer = value;
                RaisePropertyChanged(() => Previewer);
            }
        }

        /// <summary>
        /// The plate preview the editor flashes its selection on.
        /// </summary>
        protected IPreviewer PlateControlPreviewer => Previewer;

        /// <summary>
        /// Whether the editor's selection may be flashed on the plate (its data matches the layout).
        /// </summary>
        public bool CanFlash
        {
            get { return canFlash; }
            set
            {
                canFlash = value;
                RaisePropertyChanged(() => CanFlash);
            }
        }

        /// <summary>
        /// The editor is shown: its plate preview shows the hub's layout and containers (the plate control made on the
        /// first showing), and the editor's selection is flashed on it.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            var layoutManager = DataHub.Layout;
            // Without containers (no measurements yet) there is no plate to show.
            if (Previewer == null || layoutManager.ActiveContainerCollection == null) return;

            if (Previewer.PlateControl == null)
                Previewer.InitializePlateControl(layoutManager);
            Previewer.CanFlash = Previewer.CanFlag = true;
            // The layout first: the containers then drawn are scaled on it.
            Previewer.ApplyUserLayout(layoutManager.CurrentLayout, true, true);
            Previewer.ApplyContainer(layoutManager.ActiveContainerCollection, layoutManager.IsInMultipleContainerMode);
            UpdateFlashing();
        }

        /// <summary>
        /// Flashes the selection on the plate when the editor may and is shown; otherwise clears what is flashed.
        /// </summary>
        protected void UpdateFlashing()
        {
            if (CanFlash && IsActivated)
            {
                FlashSelectedPositions();
            }
            else
            {
                PlateControlPreviewer?.ClearFlashedPositions();
            }
        }

        /// <summary>
        /// The selection changed: the flashed positions follow it, as far as the editor may flash.
        /// </summary>
        protected void HandleCanFlash() => UpdateFlashing();

        /// <summary>
        /// Asks the flashed positions to follow the editor's selection.
        /// </summary>
        protected void RequestFlashUpdate() => UpdateFlashing();
    }
}
