using NormeRex.PlugIns.SampleData;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The model that contains information about an evaluation variable
    /// that is calculated with a <see cref="CurveEvaluation"/>.
    /// </summary>
    public class VariableSampleGroupModel
    {
        private readonly string _sampleInfoName;
        private readonly string _variableName;
        private readonly double _value;
        private readonly int _zContainerIndex;

        /// <summary>
        /// Initializes the <see cref="VariableSampleGroupModel"/> model.
        /// </summary>
        /// <param name="sampleInfoName">The name of sample info
        /// that this <see cref="VariableSampleGroupModel"/> belongs to.</param>
        /// <param name="variableName">The name of the evaluation variable.</param>
        /// <param name="value">The value of the evaluation variable.</param>
        /// <param name="zContainerIndex">The container index of the variable in the layout
        /// section of the surface that it was assigned.</param>
        public VariableSampleGroupModel(string sampleInfoName,
            string variableName, double value, int zContainerIndex)
        {
            _sampleInfoName = sampleInfoName;
            _variableName = variableName;
            _value = value;
            _zContainerIndex = zContainerIndex;
        }

        /// <summary>
        /// Gets the name of the <see cref="SampleGroupInfo"/> of
        /// this <see cref="VariableSampleGroupModel"/>.
        /// </summary>
        public string SampleInfoName
        {
            get { return _sampleInfoName; }
        }

        /// <summary>
        /// The name of the variable.
        /// </summary>
        public string VariableName
        {
            get { return _variableName; }
        }

        /// <summary>
        /// The value of the variable.
        /// </summary>
        public double Value
        {
            get { return _value; }
        }

        /// <summary>
        /// The container index of the evaluation variable in the layout
        /// section of the surface that it was assigned.
        /// </summary>
        public int ZContainerIndex
        {
            get { return _zContainerIndex; }
        }

        /// <summary>
        /// Gets the fully qualified name of the variable that is
        /// easy to parse when doing calculations.
        /// </summary>
        public string ReferencedName
        {
            // Joins variable then sample name, e.g. "Conc" and "S1" give "Conc.S1"; no container
            // suffix, so equal names in different containers collide.
            get { return string.Format("{0}.{1}", VariableName, SampleInfoName); }
        }

        /// <summary>
        /// Gets the fully qualified name of the variable to be
        /// used in web reporting.
        /// </summary>
        public string ScopedName
        {
            get
            {
                // A negative index means no container; otherwise the index is shown one-based,
                // e.g. 0 gives "#1".
                string containerNum = ZContainerIndex > -1
                    ? string.Format("#{0}", ZContainerIndex + 1)
                    : string.Empty;

                // For "Conc", "S1" and index 2 this gives "Conc.S1#3"; with index -1 it gives
                // "Conc.S1".
                return string.Format("{0}.{1}{2}", VariableName, SampleInfoName, containerNum);
            }
        }
    }
}
