using CastHelpers;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Told by a container row when the user changes its include flag or its text.
    /// </summary>
    internal interface IContainerValueSetter
    {
        void SetFlag(ContainerItemViewModel category, bool value);

        void SetText(ContainerItemViewModel category, string value);
    }
}
