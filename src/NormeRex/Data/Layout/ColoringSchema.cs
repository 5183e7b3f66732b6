/*
 * Maps unsigned 32-bit keys to WPF colors for plates; it adds no behavior beyond a plain
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace NormeRex.Data.Layout
{
    /// <summary>
    /// Coloring schema for plates
    /// </summary>
    public class ColoringSchema : Dictionary<UInt32, Color>
    {
        #region Constructor

        public ColoringSchema()
        { }

        #endregion
    }
}
