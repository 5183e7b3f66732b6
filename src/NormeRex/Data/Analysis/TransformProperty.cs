/*
 * An immutable name and value pair tied to one transform, container and matrix by index. All
 * fields are set once in the constructor and exposed through read-only properties.
 */
namespace NormeRex.Data.Analysis
{
    public class TransformProperty
    {
        private readonly int containerIndex;
        private readonly int matrixIndex;
        private readonly int transformIndex;
        private readonly string name;
        private readonly string value;

        /// <summary>
        /// The transform index comes first, before the container and matrix indices, which is not
        /// the order of the fields.
        /// </summary>
        public TransformProperty(int transformIndex, int containerIndex, int matrixIndex, string name, string value)
        {
            this.containerIndex = containerIndex;
            this.matrixIndex = matrixIndex;
            this.transformIndex = transformIndex;
            this.name = name;
            this.value = value;
        }

        public int ContainerIndex => containerIndex;
        public int MatrixIndex => matrixIndex;
        public int TransformIndex => transformIndex;
        public string Name => name;
        public string Value => value;
    }
}
