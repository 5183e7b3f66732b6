using System.Windows;
using System.Windows.Data;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter converts a boolean value into it's corresponding Visibility value.
    /// </summary>
    public sealed partial class BooleanToVisibilityConverter: IValueConverter
    {
    }
}
