/*
 * Serves as the base for builders whose column may name its own container. The container index
 * handed to the shared base is chosen before the base constructor runs.
 */
using System;

using NormeRex.Analysis.SampleTable;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Generated
{
    internal abstract class ContainerColumnBuilderBase<T> : ColumnBuilderBase<T> where T : ContainerReferenceColumnBase
    {
        protected ContainerColumnBuilderBase(ColumnBuilderContext context, T column, int zContainerIndex) : base(context, column, GetContainerIndex(context, column, zContainerIndex))
        {
        }

        /// <summary>
        /// This runs before the base constructor's null checks, so it checks for null itself.
        /// </summary>
        private static int GetContainerIndex(ColumnBuilderContext context, T column, int zContainerIndex)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            if (context.GeneratorContext.GetUsePlexContainers() && column.ContainerSpecified)
            {
                // Container is one-based, so Container 3 becomes index 2. Otherwise the caller's
                // index stands.
                return column.Container - 1;
            }

            return zContainerIndex;
        }
    }
}
