using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The transform session data model for GCF.
    /// </summary>
    public class GcfTransformSession : TransformSessionBase<GcfTransformData>
    {
        private readonly GeneralCurveFitSettings _settings;

        /// <summary>
        /// Initializes the <see cref="GcfTransformSession"/> model.
        /// </summary>
        /// <param name="zTransformIndex">The index of the transform.</param>
        /// <param name="settings">The GCF settings.</param>
        public GcfTransformSession(int zTransformIndex, GeneralCurveFitSettings settings)
            : base(zTransformIndex)
        {
            // Settings are required for GCF sessions; a null value throws at construction.
            _settings = settings ?? throw new ArgumentNullException("settings");
        }

        /// <summary>
        /// Gets the settings of the transform.
        /// </summary>
        public GeneralCurveFitSettings Settings
        {
            get { return _settings; }
        }
    }
}
