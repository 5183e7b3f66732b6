/*
 * Holds units per container index, with one uniform value used for any container that has no entry
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assays
{
    internal class UnitsProvider : MarshalByRefObject
    {
        private const string Undefined = "..";

        private readonly string _uniformUnits;
        private readonly Dictionary<int, string> _containerUnits = new();

        /// <summary>
        /// A null uniform value is stored as empty, so a container without an override never gets
        /// null.
        /// </summary>
        public UnitsProvider(string uniformUnits) => _uniformUnits = uniformUnits ?? string.Empty;

        public static bool IsParentPath(string value) => string.Equals(value, Undefined);

        public static UnitsProvider Empty => new(StringHolder.CurrentString);

        private string UniformUnits => _uniformUnits;

        private Dictionary<int, string> ContainerUnits => _containerUnits;

        public string GetUnitsForContainer(int zContainerIndex) => !ContainerUnits.ContainsKey(zContainerIndex)
            ? UniformUnits
            : ContainerUnits[zContainerIndex];

        public void SetUnitsForContainer(int zContainerIndex, string value) => ContainerUnits[zContainerIndex] = value;

        /// <summary>
        /// The copy keeps the uniform value but drops every per-container override.
        /// </summary>
        public UnitsProvider CopyUniform() => new(UniformUnits);

        public bool HasNoUnits()
        {
            // True only with an empty uniform value and no overrides; MatrixFacade replaces such a
            // provider with one built from its settings.
            return string.IsNullOrEmpty(UniformUnits) && !ContainerUnits.Any();
        }
    }
}
