using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The transform session data model for SCF.
    /// </summary>
    public class ScfTransformSession : TransformSessionBase<TransformData>
    {
        private readonly StandardCurveFitSettings _settings;

        /// <summary>
        /// Initializes the <see cref="ScfTransformSession"/> model.
        /// </summary>
        /// <param name="zTransformIndex">The index of the transform.</param>
        /// <param name="settings">The SCF settings.</param>
        public ScfTransformSession(int zTransformIndex, StandardCurveFitSettings settings)
            : base(zTransformIndex)
        {
            // SCF sessions hold plain TransformData, so only the base fields are available per
            // entry.
            _settings = settings ?? throw new ArgumentNullException("settings");
        }

        /// <summary>
        /// Gets the settings of the transform.
        /// </summary>
        public StandardCurveFitSettings Settings
        {
            get { return _settings; }
        }
    }
}
