/*
 * Base class for canvas behaviors: it resolves the shared LayoutBuilder, fill settings and layout
 * undo/redo stack from the container once, and leaves attaching to and detaching from a
 * PlateCanvas to subclasses through Register and UnRegister. Dispose runs UnRegister and then
 * drops the canvas reference.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using FillSettingsEditorHost;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls.LayoutEditor.Controls;
using NormeRex.Desktop.Controls.LayoutEditor.FillSettings;
using NormeRex.Desktop.Controls.LayoutEditor.Models;
using NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl;
using NormeRex.Desktop.Controls.LayoutEditor.UndoRedo;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using NormeRex.PlugIns;


namespace NormeRex.Desktop.Controls.LayoutEditor.CanvasBehavior
{
    public abstract class CanvasBehaviorBase : ICanvasBehavior, IDisposable
    {
        private readonly IDependencyContainer container;
        private readonly LayoutBuilder layoutBuilder;
        private readonly FillEditSettingsViewModel fillEditSettings;
        private readonly UndoRedoStack<Data.Layout.LayoutDetails.Layout> undoRedoStack;

        private PlateCanvasControl.PlateCanvas plateCanvas;

        protected CanvasBehaviorBase(IDependencyContainer container)
        {
            // Checked before any Resolve call so a null container fails with an
            // ArgumentNullException naming the parameter.
            if (container == null) throw new ArgumentNullException("container");
            this.container = container;
            layoutBuilder = container.Resolve<LayoutBuilder>();
            fillEditSettings = container.Resolve<FillEditSettingsViewModel>();
            undoRedoStack = container.Resolve<UndoRedoStack<Data.Layout.LayoutDetails.Layout>>();
        }

        protected IDependencyContainer Container { get { return container; } }

        protected LayoutBuilder LayoutBuilder { get { return layoutBuilder; } }

        protected FillEditSettingsViewModel FillEditSettings { get { return fillEditSettings; } }

        protected UndoRedoStack<Data.Layout.LayoutDetails.Layout> UndoRedoStack { get { return undoRedoStack; } }

        protected PlateCanvasControl.PlateCanvas PlateCanvas { get { return plateCanvas; } set { plateCanvas = value; } }

        /// <summary>
        /// Resolved from the container on every read rather than stored in a field.
        /// </summary>
        protected UserSettings UserSettings { get { return Container.Resolve<UserSettings>(); } }

        /// <summary>
        /// The base never assigns PlateCanvas except to clear it in Dispose; storing it is left to
        /// subclasses.
        /// </summary>
        public abstract void Register(PlateCanvasControl.PlateCanvas plateCanvas);
        public abstract void UnRegister();

        public virtual void Dispose()
        {
            // UnRegister runs before the canvas reference is cleared, so a subclass can still
            // reach PlateCanvas while detaching.
            UnRegister();
            PlateCanvas = null;
        }
    }
}
