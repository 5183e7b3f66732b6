/*
 * Named set of per-well values: each key is a zero-based well position, and its list holds one
 * value per analyte in header order; wells absent from the file have no key.
 */
using NormeRex.Data;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal class RawMatrix
    {
        public string Name { get; }
        public Dictionary<int, List<double>> Positions { get; }
        public RawMatrix(string name, Dictionary<int, List<double>> positions)
        {
            this.Name = name ?? throw new System.ArgumentNullException(nameof(name));
            this.Positions = positions ?? throw new System.ArgumentNullException(nameof(positions));
        }
    }
}
