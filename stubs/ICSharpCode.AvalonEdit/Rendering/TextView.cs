// Stand-in for AvalonEdit's TextView (ICSharpCode.AvalonEdit, not served): the view of a TextArea, with its renderers
// and services; it lays out no visual lines and draws nothing of its own.
namespace ICSharpCode.AvalonEdit.Rendering
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Design;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ICSharpCode.AvalonEdit.Document;

    public class TextView : FrameworkElement
    {
        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();

        public IList<IVisualLineTransformer> LineTransformers { get; } = new List<IVisualLineTransformer>();

        public IServiceContainer Services { get; } = new ServiceContainer();

        /// <summary>Whether the visual lines are laid out (never, in the stand-in).</summary>
        public bool VisualLinesValid => false;

        public ReadOnlyCollection<VisualLine> VisualLines { get; } = new ReadOnlyCollection<VisualLine>(new List<VisualLine>());

        public Vector ScrollOffset => default(Vector);

#pragma warning disable CS0067 // the stand-in has no mouse and no layout
        public event MouseEventHandler MouseHover;

        public event MouseEventHandler MouseHoverStopped;

        public event EventHandler VisualLinesChanged;
#pragma warning restore CS0067

        /// <summary>The text position under a point of the view; none, as the stand-in lays out no text.</summary>
        public TextViewPosition? GetPositionFloor(Point visualPosition)
        {
            return null;
        }

        public void Redraw()
        {
            this.InvalidateVisual();
        }

        public void Redraw(ISegment segment, DispatcherPriority redrawPriority)
        {
            this.InvalidateVisual();
        }
    }
}
