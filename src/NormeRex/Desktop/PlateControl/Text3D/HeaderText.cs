/*
 * Extends SolidText with a settable location type and an integer identifier.
 */
namespace NormeRex.Desktop.PlateControl.Text3D
{
    using Enumerations;

    internal class HeaderText : SolidText
    {
        #region Public Properties

        public LocationType locType { get; set; }

        public int Id { get; set; }

        #endregion
    }
}
