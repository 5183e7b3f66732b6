/*
 * A WPF control without logic; the static constructor keys its default style to its own type, so
 * its theme style defines it.
 */
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Editors
{
    public class EvaluationCollectionEditor : Control
    {
        static EvaluationCollectionEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EvaluationCollectionEditor),
                new FrameworkPropertyMetadata(typeof(EvaluationCollectionEditor)));
        }
    }
}
