/*
 * A WPF control without logic; its static constructor points the default style key at its own
 * type, so its theme style supplies its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Editors
{
    public class DoseResponseEvaluationCollectionEditor : Control
    {
        static DoseResponseEvaluationCollectionEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoseResponseEvaluationCollectionEditor),
                new FrameworkPropertyMetadata(typeof(DoseResponseEvaluationCollectionEditor)));
        }
    }
}
