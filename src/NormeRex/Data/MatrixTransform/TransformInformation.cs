using System;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Represents a single transform's information, including its settings type and default output matrix names.
    /// </summary>
    public class TransformInformation
    {
        /// <summary>
        /// The settings type lets a caller find a transform's settings without the settings needing
        /// a reference back to the transform.
        /// </summary>
        private readonly Type settingsType;
        private readonly string[] defaultOutputMatrixName;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformInformation" /> class.
        /// </summary>
        /// <param name="settingsType"> The settings type. </param>
        /// <param name="defaultOutputMatrixName"> Default output matrix name. This is the default output matrix name used when using the default pack or by setup tasks. These names can be overwrriten in the matrix transform.</param>
        internal TransformInformation(Type settingsType, string[] defaultOutputMatrixName = null)
        {
            this.settingsType = settingsType;
            // May stay null when no default names are given, so readers of DefaultOutputMatrixName
            // must allow for null. The array is kept as passed, so later changes to it by the
            // caller show here.
            this.defaultOutputMatrixName = defaultOutputMatrixName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformInformation" /> class for a transform with one output matrix.
        /// </summary>
        /// <param name="settingsType"> The settings type. </param>
        /// <param name="defaultOutputMatrixName"> Default name of the output matrix. </param>
        internal TransformInformation(Type settingsType, string defaultOutputMatrixName)
            : this(settingsType, new[] { defaultOutputMatrixName })
        {
        }

        /// <summary>
        /// Gets the settings type associated with the transform.
        /// </summary>
        public Type SettingsType => this.settingsType;

        /// <summary>
        /// The matrix name that will be used by default setups and the default pack. (the only purpose this serves is as circular refrence reduction - otherwise there is not way for settings to see the transforms).
        /// </summary>
        public string[] DefaultOutputMatrixName => this.defaultOutputMatrixName;
    }
}
