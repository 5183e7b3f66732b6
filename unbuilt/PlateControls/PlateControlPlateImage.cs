namespace PlateControls
{
    using System.Collections.Generic;

    using WPFPlateControl.Points;

    /// <summary>
    /// The colour indexes.
    /// </summary>
    internal class ColourIndexes
    {
        /// <summary>
        /// The colour index cache.
        /// </summary>
        internal static Dictionary<string, int> ColourIndexCache;

        /// <summary>
        /// The colour index map.
        /// </summary>
        internal static Dictionary<string, int> ColourIndexMap;
    }

    /// <summary>
    /// The flashable interface.
    /// </summary>
    internal interface IFlashable
    {
        /// <summary>
        /// The Flashing.
        /// </summary>
        /// <returns>
        /// The <see cref="void"/>{ void }.
        /// </returns>
        void Flashing();
    }
}
