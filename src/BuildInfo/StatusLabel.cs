/*
 * Holds a status label's text, brush and icon flag as plain settable properties, with no logic,
 * defaults or validation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Grid;
using NormeRex.Types;

namespace BuildInfo
{
    class StatusLabel
    {
        public string Text { get; set; }

        public Brush Color { get; set; }

        public bool HasIcon { get; set; }

    }
}
